/*
 * Shows the chest screen, loaded as the additive "ChestDisplay" scene. Start transitions in, fills
 * one ChestDisPlayItem per entry of Defines.ChestKinds and refreshes on chest update and open
 * events. The four open buttons call OpenChest with a type index and a count; it checks local
 * stock unless the free open applies, then asks the server. Show records whether the staff tank
 * panel was open so the back button can return to it.
 */
using UnityEngine;
using Data = DataStructure;

public class ChestDisplay : UISystem
{
    /// <summary>
    /// Static so it holds across loads of the scene; Show sets it before the scene loads.
    /// </summary>
    private static System.Type LastPanel = null;
    public ChestDisPlayItem[] items;
    public UILabel NoticeText1;
    public UILabel NoticeText2;
    public Transform getPathTips;
    public AnykeyDisappear tipsHider;
    public Transform freeTag;
    public Transform freeRemainTimeRoot;
    public UILabel freeRemainTimeLabel;
    private bool mFree;
    private float updateTick;
    private const float updateInterval = 1f;

    public override bool CheckHandbook
    {
        get { return true; }
    }

    void Start()
    {
        TransitionIn();
        UpdateUI();
        Events.Subscribe(EventEnum.ChestUpdate, UpdateUI);
        Events.Subscribe(EventEnum.ChestOpen, UpdateUI);
        tipsHider.onDisappear = OnTipsLoseFocus;
    }

    /// <summary>
    /// Polls only while no free open is available. Once UpdateFreeTime sets mFree, polling stops
    /// until a chest event calls UpdateUI again.
    /// </summary>
    private void Update()
    {
        if (!mFree)
        {
            updateTick += Time.deltaTime;
            if (updateTick > updateInterval)
            {
                updateTick = 0;
                UpdateFreeTime();
            }
        }
    }

    private void UpdateUI()
    {

        // items must be at least as long as Defines.ChestKinds, and item i shows kind i.
        for (short i = 0; i < Defines.ChestKinds.Length; i++)
        {
            Instance.Chest chest = LocalInventory.GetChestByKind(Defines.ChestKinds[i]);
            items[i].SetData(chest, i);
        }
        // Shows 5 minus each stored open count, so 2 opens shows 3.
        NoticeText1.text = string.Format(Localization2.GetBold("chest_open_notice_1"), 5-LocalAccount.Data.mChestOpenTimes[0]);
        NoticeText2.text = string.Format(Localization2.GetBold("chest_open_notice_3"), 5-LocalAccount.Data.mChestOpenTimes[1]);

        UpdateFreeTime();
    }

    protected override void TransitionIn()
    {
        SceneRoot.Hide();
        VehicleExhibition.SetVisible(false);
        UIHider.Hide(UIHider.Layer.BottomBar, true);

        UIHider.HideImmediately(UIHider.Layer.SecondaryTopBar);
        UIHider.Show(UIHider.Layer.SecondaryTopBar);
        UIHider.HideImmediately(UIHider.Layer.SecondaryContent);
        UIHider.Show(UIHider.Layer.SecondaryContent);
        UIHider.HideImmediately(UIHider.Layer.SecondaryContent1);
        UIHider.Show(UIHider.Layer.SecondaryContent1);

        Bokeh.SetIn();
        getPathTips.gameObject.SetActive(false);
    }

    protected override void TransitionOut()
    {
        UIHider.Show(UIHider.Layer.SecondaryContent);
        UIHider.Hide(UIHider.Layer.SecondaryContent1, false);
        UIHider.Show(UIHider.Layer.BottomBar, true);
        VehicleExhibition.SetVisible(true);
        SceneRoot.Show();
        Bokeh.Lift();

        Destroy(gameObject);
    }

    public static void Show()
    {
        if (StaffTankPanel.instance != null)
            LastPanel = typeof(StaffTankPanel);
        else
            LastPanel = typeof(LobbyFlow);
        UnityEngine.SceneManagement.SceneManager.LoadScene("ChestDisplay", UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    void OnDestroy()
    {
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("ChestDisplay");
    }

    public void OnButtonBack()
    {
        // Reopens the staff tank panel only when Show recorded it, using the vehicle kind
        // currently exhibited.
        Remove();
        if (LastPanel == typeof(StaffTankPanel))
            StaffTankPanel.Show(VehicleExhibition.instance.vehicle.mKind);
    }

    public void OnButtonGetMore()
    {
        TransitionOut();
        StorePanel.Show(Merchandise.Chest, true);
    }

    public void OnButtonGetPath()
    {
        getPathTips.gameObject.SetActive(true);
    }

    private void OnTipsLoseFocus(GameObject go)
    {
        go.gameObject.SetActive(false);
    }

    public void OnButtonOpenChest1()
    {
        OpenChest(0, 1);
    }

    public void OnButtonOpenChest2()
    {
        OpenChest(0, 5);
    }

    public void OnButtonOpenChest3()
    {
        OpenChest(1, 1);
    }

    public void OnButtonOpenChest4()
    {
        OpenChest(1, 5);
    }

    /// <summary>
    /// Only a single open of type 1 can be free. OpenChest(1, 1) with mFree true skips the stock
    /// check and sends free = 1, while OpenChest(1, 5) still needs 5 in stock.
    /// </summary>
    private void OpenChest(short type, short count)
    {
        short free = 0;
        if (mFree && type == 1 && count == 1)
        {
            free = 1;
        }
        if (free == 0)
        {
            var chest = LocalInventory.GetChestByKind(Defines.ChestKinds[type]);
            if (chest == null || chest.mStack < count)
            {
                Popup.Show(Localization2.GetBold("chest_not_enough"));
                return;
            }
        }
        ServerUtils.ChestOpen(type, count, free);
    }

    void UpdateFreeTime()
    {
        // Free when the stored time is 0 or more than two days (2 * 86400 s) have passed since it.
        // Otherwise the label shows the stored time plus two days minus now.
        mFree = LocalAccount.Data.mFreeChestOpenTime == 0 || Timer.sysTime > LocalAccount.Data.mFreeChestOpenTime + 2 * 86400L;
        freeTag.gameObject.SetActive(mFree);
        freeRemainTimeRoot.gameObject.SetActive(!mFree);
        if (!mFree)
        {
            freeRemainTimeLabel.text = string.Format(
                Localization2.Get("chest_raffle_free_left"),
                GameUtility.Bold(GameUtility.TimeStringWithColon(LocalAccount.Data.mFreeChestOpenTime + 2 * 86400L - Timer.sysTime)));
        }
    }

}
