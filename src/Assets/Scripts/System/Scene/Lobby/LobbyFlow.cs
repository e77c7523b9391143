/*
 * Runs the lobby scene: Start resets match, level and exhibition state, subscribes to UI and guide
 * events, and queues startup popups. Update then runs the queued callbacks one per frame, highest
 * priority first, holding inputBlock active until the queue is empty, and does nothing while an
 * exclusive UI system is open. IsInLobby decides when the guide and handbook may start, both at
 * Start and whenever a UI system closes. Each OnButton method opens one panel or a
 * work-in-progress popup.
 */
using System.Collections.Generic;
using UnityEngine;
using Instance;

public class LobbyFlow : MonoBehaviour
{
    private class PrioritizedEvent
    {
        public Delegates.Void mCallback;
        public int mPriority;

        public PrioritizedEvent(Delegates.Void cb, int p)
        {
            this.mCallback = cb;
            this.mPriority = p;
        }
    }

    public static GameObject lobbyCamera;
    public GameObject inputBlock;
    // currently active vehicle exhibition
    public VehicleExhibition vehicleExhibition;

    /// <summary>
    /// Static, so queued callbacks stay in the list after the scene object is destroyed; kept
    /// sorted by descending priority by QueueEvent.
    /// </summary>
    static List<PrioritizedEvent> mQueuedEvents = new List<PrioritizedEvent>();

    void Start()
    {
        if (!LocalAnnouncement.Synced)
            ServerUtils.AnnouncementSync();
        Servers.Forward.DeactivateUdp();
        LevelLoader.Remove();
        GarageExhibition.Reset();
        Matchup.inGame = false;
        Events.Subscribe<UISystem>(EventEnum.UIExclusiveSystemBegin, OnUIExclusiveSystemBegin);
        Events.Subscribe<UISystem>(EventEnum.UIExclusiveSystemEnd, OnUIExclusiveSystemEnd);
        Events.Subscribe<UISystem>(EventEnum.UISystemEnd, OnUISystemEnd);
        Events.Subscribe(EventEnum.GuideCompleteAll, OnGuideCompleteAll);

        Events.Invoke(EventEnum.Lobby);

        // DO NOT REMOVE! DO NOT CLEAN THINGS UP!
        inputBlock.SetActive(true);

        if (lobbyCamera == null)
            lobbyCamera = transform.Find("LobbyCamera").gameObject;

        if (LocalGuide.Instance.Complete())
        {
            // The seven-day login check is queued only when the guide is done; otherwise
            // OnGuideCompleteAll runs it once the guide finishes.
            QueueEvent(SevenDayLoginTrigger, LobbyStartupEvent.SevenDayLogin);
        }

		CheckGuide();
		CheckHandbook();
    }
    
    void Update()
    {
        if (UISystem.atExclusiveSystem)
            return;

        // One callback per frame: the first entry runs and is then removed, and inputBlock stays
        // on until the last one is gone.
        if (mQueuedEvents.Count > 0)
        {
            if (!inputBlock.activeSelf) inputBlock.SetActive(true);
            // A callback whose target compares equal to null, as a destroyed Unity object does, is
            // dropped without running.
            if (!mQueuedEvents[0].mCallback.Target.Equals(null))
            {
                mQueuedEvents[0].mCallback();
                mQueuedEvents.RemoveAt(0);
            }
            else mQueuedEvents.RemoveAt(0);
        }
        else if (inputBlock.activeSelf) inputBlock.SetActive(false);
    }

    private void OnUIExclusiveSystemBegin(UISystem system)
    {
    }

    private void OnUIExclusiveSystemEnd(UISystem system)
    {
    }

    private void OnUISystemEnd(UISystem system)
    {
		CheckGuide();
		CheckHandbook();
    }

    public static bool IsInLobby()
    {
        // ChatPanel is not counted as an open UI system, e.g. with only chat open the count is 0.
        int count = UISystem.count;
        if (UISystem.Has(typeof(ChatPanel)))
            --count;
        if (count > 0 || Matchup.inGame)
            return false;
        // A single queued event of priority 2 still counts as not in the lobby.
        if (mQueuedEvents.Count == 1 && mQueuedEvents[0].mPriority == 2)
            return false;
        if (UISystem.LastUIName == "QueuePanel" || UISystem.LastUIName == "IniviteNotification")
            return false;
        if (mQueuedEvents.Count == 1)
            Debug.Log((LobbyStartupEvent)mQueuedEvents[0].mPriority);
        // Otherwise at most one queued event is allowed, so two or more pending startup events
        // mean the lobby is not ready yet.
        return mQueuedEvents.Count <= 1;
    }

    private void CheckGuide()
    {
        if (!IsInLobby())
            return;
        // The guide and handbook are looked up by this class's type name, "LobbyFlow".
        if (LocalGuide.Instance.CheckGuide(GetType().Name))
            LocalGuide.Instance.BeginGuide();
    }

    private void CheckHandbook()
    {
        if (!IsInLobby())
            return;
        if (LocalHandbook.Instance.CheckBook(GetType().Name))
            LocalHandbook.Instance.BeginHandbook();
    }

    public void OnButtonTank()
    {
        // Does nothing when no vehicle is on display.
        if (VehicleExhibition.instance.vehicle != null)
            TankPanel.Show(VehicleExhibition.instance.vehicle.mKind);
    }

    public void OnButtonLab()
    {
    }

    public void OnButtonModules()
    {
    }

    public void OnButtonSubweapon()
    {
    }

    public void OnButtonEncyclopedia()
    {
    }

    public void OnButtonBarracks()
    {
        StaffTankPanel.Show(VehicleExhibition.instance.vehicle.mKind);
    }

    public void OnButtonHandBook()
    {
        SkilltreePanel.Show();
    }

    public void OnButtonAbilities()
    {
        OnButtonUnfinished();
    }

    public void OnButtonCompany()
    {
        CompanyPanel.Show();
    }

    public void OnButtonMyProfile()
    {
        UserInfoPanel.Show(UserInfoPanel.Merchandise.GeneralSituation, LocalAccount.Data.mAccountID);
    }

    public void OnButtonVIP()
    {
        VIPPanel.Show();
    }

    public void OnButtonVehicleStats()
    {
        MyProfilePanel.Show(MyProfilePanel.Tab.Vehicle);
    }

    public void OnButtonSettings()
    {
        GlobalSettings.ShowPanel();
    }

    public void OnButtonContact()
    {
        ContactPanel.Show(ContactPanel.Tab.Friends);
    }

    public void OnButtonAnnouncement()
    {
    }

    public void OnButtonStock()
    {
        Popup.Show(Localization2.Get("work_in_progress"));
    }

    public void OnButtonStore()
    {
        StorePanel.Show(Merchandise.Featured, true);
    }

    public void OnButtonFirstCharge()
    {
        FirstChargePanel.Show();
    }

    public void OnButtonStoreSlot()
    {
        StorePanel.Show(Merchandise.Slot, true);
    }

    public void OnButtonAchievement()
    {
        Popup.Show(Localization2.Get("work_in_progress"));
    }

    public void OnButtonCalendar()
    {
        CheckInPanel2.Show(true, false);
    }

    public void OnButtonBlueVIPBonus()
    {
        BlueVipBonusPanel.Show();
    }

    public void OnButtonQQHallBonus()
    {
        QQHallBonusPanel.Show();
    }

    public void OnButtonRanking()
    {
        RankPanel.Show();
    }

    public void OnButtonNewServerQuest()
    {
        HappyNewServerPanel.Show(HappyNewServerTabIndex.Chest);
    }

    public void OnButtonDailyQuest()
    {
        DailyQuestPanel.Show();
    }

    public void OnButtonDevelopGuide()
    {
        DevelopGuidePanel.Show(DevelopGuidePanel.DevelopTabIndex.QuestReward);
    }

    public void OnButtonRaffleTank()
    {
    }

    public void OnButtonRaffleCrew()
    {
    }

    public void OnButtonBenefits()
    {
        WelfarePanel.Show();
    }

    public void OnButtonChest()
    {
    }

    public void OnButtonMail()
    {
        MailPanel.Show();
    }

    public void OnButtonUnfinished()
    {
        Popup.Show(Localization2.Get("work_in_progress"));
    }

    public void OnButtonChangeResolution()
    {
        ScreenScaler.Toggle();
    }

    public void OnButtonGift()
    {
        GiftPanel.Show();
    }

    public void OnButtonSevenDayLogin()
    {
        SevenDayLoginPanel.Show(false);
    }

    public void OnButtonSevenDayQuest()
    {
        SevenDayQuestPanel.Show();
    }

    public void OnButtonWPStore()
    {
        WPStorePanel.Show(true);
    }

    /// <summary>
    /// Adds the callback and re-sorts so higher priorities run first; List.Sort is not stable, so
    /// events with equal priority have no fixed order.
    /// </summary>
    public static void QueueEvent(Delegates.Void del, LobbyStartupEvent priority)
    {
        mQueuedEvents.Add(new PrioritizedEvent(del, (int)priority));
        mQueuedEvents.Sort((a, b) => { return b.mPriority - a.mPriority; });
    }

    /// <summary>
    /// Only one panel opens per call, in this order: the seven-day login popup, then check-in, then
    /// the new-event panel for accounts at or above Defines.ShowNewEventLv.
    /// </summary>
    void SevenDayLoginTrigger()
    {
        if (LocalRewards.loginRedeemable)
        {
            bool hadAutoPopUp = false;
            // The login popup is skipped only when "time_stamp" falls on the same day as
            // Timer.sysTime and "is_no_hint" is nonzero; a missing key or a different day shows
            // it.
            if (PlayerPrefs.HasKey("time_stamp") && PlayerPrefs.HasKey("is_no_hint"))
            {
                string timeStampStr = PlayerPrefs.GetString("time_stamp");
                // The stored time stamp is a long written as a string; long.Parse throws if the
                // string is not a number.
                long longTimeStamp = long.Parse(timeStampStr);
                bool isSameDay = GameUtility.IsSameDay(Timer.sysTime, longTimeStamp);
                if (isSameDay)
                {
                    hadAutoPopUp = !(PlayerPrefs.GetInt("is_no_hint") == 0) ? true : false;
                }
                else
                {
                    hadAutoPopUp = false;
                }
            }
            else
            {
                hadAutoPopUp = false;
            }

            if (!hadAutoPopUp)
            {
                SevenDayLoginPanel.Show(true);
				return;
            }
        }

        if (LocalRewards.checkInRedeemable)
        {
            CheckInPanel2.Show(true, true);
            return;
        }

        if (LocalAccount.Data.mLevel >= Defines.ShowNewEventLv)
        {
            NewEventPanel.Show();
            return;
        }
    }

    void OnGuideCompleteAll()
    {
        SevenDayLoginTrigger();
        // Tutorials are flagged done after the startup check, so the panels it opens come first.
        Tutorials.completed = true;
    }
}
