/*
 * Shows the player's gold, diamond, ticket and WP ticket counts from LocalAccount.Data in
 * RollingNumber widgets. Start snapshots the four values and sets them directly, and OnEnable sets
 * all of them again. Update compares the snapshot with account data every frame, rolls only
 * changed counters from the old value to the new one, and then updates the snapshot. The Show
 * properties toggle each counter's parent object and relayout the grid. The add buttons open the
 * store panel.
 */
using UnityEngine;

public class ResourceBar : MonoBehaviour
{
    public RollingNumber gold;
    public RollingNumber diamond;
    public RollingNumber ticket;
    public RollingNumber wpticket;

    public UIGrid grid;

    /// <summary>
    /// These flags hold the state for the Show properties. Nothing in this class applies them to
    /// the objects at startup; only the property setters do.
    /// </summary>
    [SerializeField] bool showGold = true;
    [SerializeField] bool showDiamond = true;
    [SerializeField] bool showTicket = true;
    [SerializeField] bool showWPTicket = true;

    /// <summary>
    /// Last values shown. They are used to detect changes and as the starting value of a roll.
    /// </summary>
    long mGold;
    long mDiamond;
    long mTicket;
    long mWPTicket;

    public bool ShowGold
    {
        get { return showGold; }
        set
        {
            showGold = value;
            // The counter's parent is toggled, so the whole entry goes with it. Reposition closes
            // the gap because Start sets hideInactive on the grid.
            if( null != gold )
                gold.transform.parent.gameObject.SetActive(showGold);
            
            if( null != grid )
                grid.Reposition();
        }
    }

    public bool ShowDiamond
    {
        get { return showDiamond; }
        set
        {
            showDiamond = value;
            if( null != diamond )
                diamond.transform.parent.gameObject.SetActive(showDiamond);

            if (null != grid)
                grid.Reposition();
        }
    }

    public bool ShowTicket
    {
        get { return showTicket; }
        set
        {
            showTicket = value;
            if( null != ticket )
                ticket.transform.parent.gameObject.SetActive(showTicket);

            if (null != grid)
                grid.Reposition();
        }
    }

    public bool ShowWPTicket
    {
        get { return showWPTicket; }
        set
        {
            showWPTicket = value;
            if (null != wpticket)
                wpticket.transform.parent.gameObject.SetActive(showWPTicket);

            if (null != grid)
                grid.Reposition();
        }
    }

    void Start()
    {
        if (null != grid)
		{
			grid.hideInactive = true;
		}

        if (LocalAccount.Data != null)
        {
            mGold   = LocalAccount.Data.mGold;
            mDiamond = LocalAccount.Data.mDiamond;
            mTicket = LocalAccount.Data.mTicket;
            mWPTicket = LocalAccount.Data.mWPTicket;

            // At startup the values are set directly, without rolling.
            SetValue();
            // In the agency build the gold entry's button is disabled, and its ButtonAdd child
            // (looked up under gold's parent) is hidden.
            if (Defines.AgencyVersion && gold != null && gold.transform.GetComponentInParent<UIButton2>() != null)
            {
                gold.transform.GetComponentInParent<UIButton2>().enabled = false;
                Transform buttonAdd = gold.transform.parent.FindChild("ButtonAdd");
                if (buttonAdd)
                    buttonAdd.gameObject.SetActive(false);
            }
        }
    }

    void OnEnable()
    {
        // Sets every counter without a roll or a diff check, so a re-enabled bar shows current
        // values at once and the snapshots are refreshed.
        SetValue();
    }

    /// <summary>
    /// roll animates from the snapshot to the current value, and checkDiff skips counters whose
    /// value equals the snapshot. With both false, every assigned counter is set and its snapshot
    /// refreshed. A missing account leaves everything untouched.
    /// </summary>
    void SetValue( bool roll = false, bool checkDiff = false )
    {
        if (LocalAccount.Data == null)
            return;
        
        // 골드
        if (gold)
        {
            if (LocalAccount.Data.mGold != mGold ||
                false == checkDiff)
            {
                if (roll)
                {
                    // Example: gold goes from 100 to 250, so Roll(100, 250) runs and the snapshot
                    // becomes 250; the next frame sees no change.
                    gold.Roll(mGold, LocalAccount.Data.mGold);
                }
                else
                {
                    gold.Set(LocalAccount.Data.mGold);
                }
                mGold = LocalAccount.Data.mGold;
            }
        }

        // 다이아
        if (diamond)
        {
            if (LocalAccount.Data.mDiamond != mDiamond ||
                false == checkDiff)
            {
                if (roll)
                {
                    diamond.Roll(mDiamond, LocalAccount.Data.mDiamond);
                }
                else
                {
                    diamond.Set(LocalAccount.Data.mDiamond);
                }
                mDiamond = LocalAccount.Data.mDiamond;
            }
        }

        // 티켓
        if (ticket)
        {
            if (LocalAccount.Data.mTicket != mTicket ||
                false == checkDiff)
            {
                if (roll)
                {
                    ticket.Roll(mTicket, LocalAccount.Data.mTicket);
                }
                else
                {
                    ticket.Set(LocalAccount.Data.mTicket);
                }
                mTicket = LocalAccount.Data.mTicket;
            }
        }

        // 훈련장 티켓
        if (wpticket)
        {
            if (LocalAccount.Data.mWPTicket != mWPTicket ||
                false == checkDiff)
            {
                if (roll)
                {
                    wpticket.Roll(mWPTicket, LocalAccount.Data.mWPTicket);
                }
                else
                {
                    wpticket.Set(LocalAccount.Data.mWPTicket);
                }
                mWPTicket = LocalAccount.Data.mWPTicket;
            }
        }
    }

    void Update()
    {
        // Runs every frame, but only counters whose value changed start a roll.
        SetValue(true, true);
    }
    
    public void OnButtonAddGold()
    {
    }

    public void OnButtonAddDiamond()
    {
        // The agency build does not open the diamond store.
        if (true == Defines.AgencyVersion)
            return;

        StorePanel.Show(Merchandise.Diamond, true);
    }

    public void OnButtonAddTicket()
    {
        StorePanel.Show(Merchandise.Ticket, true);
    }
}
