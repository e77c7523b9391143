/*
 * Queues tanks, exteriors and groups of item rewards in static lists, and shows them one page at a
 * time in an additively loaded "ShowRewards" scene. The static entry points add to the queues and
 * call the protected Show. Show loads the scene only when no panel instance exists and no load is
 * pending. Start then registers the instance, and TransitionIn displays the first queued entry.
 * Display drains tanks first, then exteriors, then reward groups, removing each entry as it is
 * shown. The continue button advances to the next entry and removes the panel once nothing is
 * left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShowRewards : UISystem
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy; while it is non-null, Show only enqueues and the
    /// existing panel drains the queues itself.
    /// </summary>
    static private ShowRewards mInstance = null;

    public UILabel pTitle = null;

    [Header("RewardsTank")]
    public TankShowcasing pShowcasing = null;

    public Transform pEffectPos = null;

    [Header("RewardsWithoutTank")]
    public UIGrid pGrid = null;

    public GameObject pItem = null;

    public UILabel pExchangeTips = null;

    public UILabel pExteriorBonus = null;

    /* DATA */
    static private List<short> mTanks = new List<short>();
    /// <summary>
    /// Ticket amounts queued alongside tanks. DisplayTank consumes the head of this list, and the
    /// default 0 hides the exchange tip.
    /// </summary>
    static private List<long> mTankExchanges = new List<long>();

    static private List<short> mExteriors = new List<short>();
    static private List<long> mExteriorExchanges = new List<long>();

    /// <summary>
    /// Each inner list is one page of rewards shown together in the grid. A single reward becomes a
    /// one-element page.
    /// </summary>
    static private List<List<DataStructure.Reward>> mRewards = new List<List<DataStructure.Reward>>();

    /// <summary>
    /// When false, ShowTank and ShowExterior drop their requests instead of queueing them.
    /// </summary>
    static private bool mShowTanksAuto = true;

    /// <summary>
    /// Blocks a second LoadScene while the scene requested by Show has not yet run Start, where
    /// this is reset and mInstance is assigned.
    /// </summary>
    static private bool mLoading = false;

    /* DIRECTOR */
    private GameObject mEffect = null;

    /* PROPERTY */
    static public ShowRewards instance
    {
        get { return mInstance; }
    }

    static public void SetShowTankAuto(bool value)
    {
        mShowTanksAuto = value;
    }

    /* ENGINE */
    void Start()
    {
        // From here on, Show calls only enqueue, because the instance is visible to them.
        mInstance = this;
        mLoading = false;

        mEffect = null;

        // ++ TRANSITION ++
        TransitionIn();
    }

    void OnDestroy()
    {
        mInstance = null;
        mLoading = false;

        ShowRewards.mTanks.Clear();
        ShowRewards.mRewards.Clear();

        DestroyImmediate(mEffect);

        Events.Invoke(EventEnum.ShowRewardsPanelClose);

        SceneManager.UnloadSceneAsync("ShowRewards");
    }

    /* TRANSITION */
    protected override void TransitionIn()
    {
        // A panel whose queues are empty destroys itself at once, which still runs OnDestroy,
        // fires the close event and unloads the scene.
        if (!Display())
        {
            DestroyImmediate(gameObject);
        }
    }

    protected override void TransitionOut()
    {
        Destroy(gameObject, 0.5f);
    }
    // ------

    /* INTERFACE */
    static public void ShowTank(short tank, long wpTicket = 0L)
    {
        if (!ShowRewards.mShowTanksAuto)
        {
            return;
        }

        // The tank and its ticket are appended together, so the head of each list describes the
        // same entry.
        ShowRewards.mTanks.Add(tank);
        ShowRewards.mTankExchanges.Add(wpTicket);

        ShowRewards.Show();
    }

    static public void ShowExterior(short exterior, long wpTicket = 0L)
    {
        if (!ShowRewards.mShowTanksAuto)
        {
            return;
        }

        ShowRewards.mExteriors.Add(exterior);
        ShowRewards.mExteriorExchanges.Add(wpTicket);

        ShowRewards.Show();
    }

    static public void Show(DataStructure.Reward reward)
    {
        if (reward.mType == RewardType.Tank)
        {
            if (!ShowRewards.mShowTanksAuto)
            {
                ShowRewards.mTanks.Add(reward.mShortParam);
            }
            else
            {
                return;
            }
        }
        else
        {
	        // A non-tank reward is wrapped in its own one-element page.
	        var rewardList = new List<DataStructure.Reward>();
            rewardList.Add(reward);

            ShowRewards.mRewards.Add(rewardList);
        }

        ShowRewards.Show();
    }

    static public void Show(List<DataStructure.Reward> rewardList)
    {
        var filteredRewardList = new List<DataStructure.Reward>();
		foreach (var reward in rewardList)
        {
            // Only reward types other than Tank and Exterior go into the grid page, so a list
            // holding only those two types adds no page.
            if (reward.mType != RewardType.Tank && reward.mType != RewardType.Exterior)
            {
                filteredRewardList.Add(reward);
            }
            else if (!ShowRewards.mShowTanksAuto)
            {
                ShowRewards.mTanks.Add(reward.mShortParam);
            }
        }

        // An empty page is not queued, but Show is still called below.
        if (0 < filteredRewardList.Count)
        {
            ShowRewards.mRewards.Add(filteredRewardList);
        }

        ShowRewards.Show();
    }

    // if there's no ShowRewards panel now, immediately display the rewards
    // otherwise just keep the reward info and wait for the panel itself to display it later
    static protected void Show()
    {
        // mLoading stays true until the new instance's Start clears it.
        if (mInstance == null && !mLoading)
        {
            mLoading = true;
            SceneManager.LoadScene("ShowRewards", LoadSceneMode.Additive);
        }
    }
    // ----------

    // ---- CLIPPING PANEL RENDERING LAYER ----
    /* DISPLAY */
    bool Display()
    {
        // shows something, return true

        // rewards with tanks
        if (0 < ShowRewards.mTanks.Count)
        {
            // Each queue is read from the front and its head removed after display, so entries
            // appear in arrival order.
            short tank = ShowRewards.mTanks[0];
            DisplayTank(tank);

            ShowRewards.mTanks.RemoveAt(0);

            SoundEffect.Play(SfxLibrary.Get("event_redeem"));

            return true;
        }

        if (0 < ShowRewards.mExteriors.Count)
        {
            short exterior = ShowRewards.mExteriors[0];
            DisplayExterior(exterior);

            ShowRewards.mExteriors.RemoveAt(0);

            SoundEffect.Play(SfxLibrary.Get("event_redeem"));

            return true;
        }

        // rewards without tanks
        if (0 < ShowRewards.mRewards.Count)
        {
			// Reward groups are reached only after both the tank and exterior queues are empty.
			List<DataStructure.Reward> rewards = ShowRewards.mRewards[0];
            DisplayRewards(rewards);

            ShowRewards.mRewards.RemoveAt(0);

            SoundEffect.Play(SfxLibrary.Get("event_redeem"));

            return true;
        }

        // False means every queue is empty; both callers then remove the panel.
        return false;
    }

    void DisplayTank(short tank)
    {
        // A tank page uses the showcase model, so the reward grid is hidden.
        pShowcasing.gameObject.SetActive(true);   // GameObject
        pGrid.gameObject.SetActive(false);

        var title = string.Format(Localization2.Get("showrewards_title1"), Localization2.Get(TankTable.Get(tank).mNameKey));
        pTitle.text = GameUtility.Bold(title);

        if (0 < ShowRewards.mTankExchanges.Count)
        {
            // The tip follows the head ticket: 0 hides it, while 3 shows the exchange text filled
            // with 3. When no ticket is queued, the tip keeps its previous state.
            pExchangeTips.gameObject.SetActive(ShowRewards.mTankExchanges[0] > 0);
            pExchangeTips.text = string.Format(Localization2.Get("wpstore_tank_exchange"), ShowRewards.mTankExchanges[0]);
            pExteriorBonus.text = string.Empty;
            ShowRewards.mTankExchanges.RemoveAt(0);
        }

        // Setup prepares the showcase once; later entries reuse it and only refresh the model.
        if (pShowcasing.IsAlreadySetUp())
        {
            pShowcasing.RefreshByKind(tank, 0, false);
        }
        else
        {
            pShowcasing.Setup();
            pShowcasing.RefreshByKind(tank, 0, false);
        }

        // play effect at tank model position ( if the effect is still playing, no need )
        if (mEffect == null)
        {
            mEffect = UIEffect.Play("chest_obtain", false, true);
            // Converts the anchor's world position into this panel's local space, so the effect
            // lines up with pEffectPos.
            mEffect.transform.localPosition = transform.InverseTransformPoint(pEffectPos.transform.position);
        }
    }

    void DisplayExterior(short exterior)
    {
        pShowcasing.gameObject.SetActive(true);   // GameObject
        pGrid.gameObject.SetActive(false);

        ExteriorTable.Data exteriorData = ExteriorTable.Get(exterior);

        string title = string.Format(Localization2.Get("showrewards_title3"), Localization2.Get(exteriorData.mNameKey));
        pTitle.text = GameUtility.Bold(title);

        if (exteriorData != null)
        {
            // mAugmentData is a fraction. For example, 0.15 rounds to 15 and shows as "+15%", and
            // Abs turns -0.1 into "+10%".
            pExteriorBonus.text = GameUtility.AugmentTypeToString(exteriorData.mAugmentType) + "+" + Mathf.Abs(Mathf.Round(exteriorData.mAugmentData * 100.0f)).ToString() + "%";
        }

        if (0 < ShowRewards.mExteriorExchanges.Count)
        {
            // A zero ticket leaves the tip untouched, but the head is still removed so tickets
            // stay matched to exteriors.
            if (ShowRewards.mExteriorExchanges[0] > 0)
            {
                pExchangeTips.gameObject.SetActive(true);
                pExchangeTips.text = string.Format(Localization2.Get("wpstore_exterior_exchange"), ShowRewards.mExteriorExchanges[0]);
            }
            ShowRewards.mExteriorExchanges.RemoveAt(0);
        }

        if (pShowcasing.IsAlreadySetUp())
        {
            pShowcasing.RefreshByKind(exteriorData.mTankKind, exterior, false);
        }
        else
        {
            pShowcasing.Setup();
            pShowcasing.RefreshByKind(exteriorData.mTankKind, exterior, false);
        }

        // play effect at tank model position ( if the effect is still playing, no need )
        if (mEffect == null)
        {
            mEffect = UIEffect.Play("chest_obtain", false, true);
            mEffect.transform.localPosition = transform.InverseTransformPoint(pEffectPos.transform.position);
        }
    }

    void DisplayRewards(List<DataStructure.Reward> rewards)
    {
        // Grid pages have no model, so any lingering effect is destroyed and the next tank or
        // exterior entry spawns a new one.
        if (mEffect != null)
        {
            DestroyImmediate(mEffect);
            mEffect = null;
        }

        pShowcasing.gameObject.SetActive(false);   // GameObject
        pGrid.gameObject.SetActive(true);

        string title = string.Format(Localization2.Get("showrewards_title2"));
        pTitle.text = GameUtility.Bold(title);

        pExchangeTips.gameObject.SetActive(false);

        pExteriorBonus.text = string.Empty;
        // Items from the previous page are removed before this page's items are built.
        pGrid.transform.DestroyChildren();

        foreach (DataStructure.Reward reward in rewards)
        {
            GameObject item = Instantiate<GameObject>(pItem);
            SRRewardsItem dragItem = item.GetComponent<SRRewardsItem>();
            dragItem.Setup(reward);
            // Passing false keeps the template's local transform, so the grid positions the item
            // itself.
            item.transform.SetParent(pGrid.transform, false);
        }

        pGrid.Reposition();
    }
    // ----------

    /* EVENT */
    public void OnButtonContinueClicked()
    {
        // Shows the next queued entry, or removes the panel when every queue is empty.
        if (!Display())
        {
            Remove();
        }
    }
    // ----------
}
