/*
 * Drives the chat overlay, which is loaded as the additive "Chat" scene and reached through a
 * static instance. OnChat receives incoming messages through subscriptions made in Start and files
 * each one into the All tab and its own tab. Whispers to the local player and platoon messages
 * also take a one-line simple view, while speaker broadcasts are queued for Update to show one at
 * a time. The selected tab sets mType, which SetType shows in the channel labels and which
 * OnButtonSendMessage sends with the text.
 */
using UnityEngine;
using System.Collections.Generic;
using Data = DataStructure;
using UnityEngine.SceneManagement;

public class ChatPanel : UISystem
{
    #region enums
    
    /// <summary>
    /// These values double as indexes into tabs, messageContainers and mItems, and NumTabs is the
    /// length of those arrays.
    /// </summary>
    public enum Tab : int
    {
        All = 0,
        Whisper = 1,
        Platoon = 2,
        NumTabs = 3,
    }

    #endregion

    #region interface

    /// <summary>
    /// Set in Start and cleared in OnDestroy and TransitionOut, so null means no panel is loaded;
    /// Show relies on this.
    /// </summary>
    public static ChatPanel instance
    {
        get
        {
            return mInstance;
        }
    }

    #endregion

    #region public

    public UIButton2[] tabs = new UIButton2[(int)Tab.NumTabs];
    [System.Serializable]
    public class MessagesContainer
    {
        public Transform root;
        public UIScrollView scroll;
        public UITable table;
    };
    public MessagesContainer[] messageContainers = new MessagesContainer[(int)Tab.NumTabs];

    public Transform hidderRoot;
    public Transform simpleView;
    public Transform detailView;
    public Transform playerMenu;
    public Transform purchaseSpeakerWnd;

    [Header("simple")]
    public UILabel simpleContent;

    [Header("tabs")]
    public Transform tabSelect;
    public UISprite whisperTip;

    public UILabel channelType;
    public UILabel channelSpeakers;
    public UILabel whisperToName;

    [Header("speaker")]
    public ChatMessageItem mSpeakerItem;

    [Header("messages")]
    public GameObject messageTemplate;

    [Header("input")]
    public UIInput messageInput;

    [Header("menu")]
    public UILabel menuPlayerName;

    #endregion

    #region handlers

    void Start()
    {
        // AddChatMessage indexes mItems, so the per-tab lists are created before any handler is
        // subscribed.
        mInstance = this;

        // init container item list
        for (int i = 0; i < (int)Tab.NumTabs; ++i)
        {
            mItems[i] = new List<ChatMessageItem>();
        }

        // register handlers
        Events.Subscribe<Data.ChatMessage>(EventEnum.Chat, OnChat);
        Events.Subscribe<short>(EventEnum.ChatError, OnChatError);
        Events.Subscribe<int>(EventEnum.MessageClick, OnMessageClick);
        Events.Subscribe(EventEnum.SpeakerUpdate, OnSpeakerUpdate);
        Events.Subscribe(EventEnum.OnChangeLanguage, SetLabelTab);
		
        TransitionIn();
        
        SetSimpleMessage(null);
        mSpeakerItem.Set(null);
    }

    /// <summary>
    /// Runs three timers each frame, with 0 meaning a timestamp is not running. The simple view set
    /// by a whisper or platoon message expires after 5 s and falls back to the current speaker
    /// message if there is one. A speaker message expires after 40 s and clears the simple view
    /// only while mWhisperDisplay is null. A queued speaker message is shown once 3 s have passed
    /// since the last one: three broadcasts arriving at t=10 appear at 10, just after 13 and just
    /// after 16, and each restarts the 40 s clock.
    /// </summary>
    void Update()
    {
        // tick whisper time
        if (mWhisperDisplayTime != 0 && Time.time > mWhisperDisplayTime + MaxWhisperDisplayDuration)
        {
            mWhisperDisplay = null;
            mWhisperDisplayTime = 0;

            if (mSpeakerDisplay != null)
            {
                SetSimpleMessage(mSpeakerDisplay);
                mSpeakerItem.Set(mSpeakerDisplay);
            }
            else
            {
                SetSimpleMessage(null);
                mSpeakerItem.Set(null);
            }
        }
        //tick speaker time
        if (mSpeakerDisplayTime != 0 && Time.time > mSpeakerDisplayTime + MaxSpeakerDisplayDuration)
        {
            mSpeakerDisplay = null;
            mSpeakerDisplayTime = 0;

            if (mWhisperDisplay == null)
            {
                SetSimpleMessage(null);
            }
            mSpeakerItem.Set(null);
        }
        // update speaker display
        if (mSpeakerDisplayWaitList.Count > 0)
        {
            if (mSpeakerDisplayTime == 0 || Time.time > mSpeakerDisplayTime + MinSpeakerDisplayDuration)
            {
                mSpeakerDisplay = mSpeakerDisplayWaitList[0];
                mSpeakerItem.Set(mSpeakerDisplay);
                if (mWhisperDisplay == null)
                {
                    SetSimpleMessage(mSpeakerDisplay);
                }
                mSpeakerDisplayWaitList.RemoveAt(0);
                mSpeakerDisplayTime = Time.time;
            }
        }
    }

    /// <summary>
    /// Unloads the additive scene that Show loads.
    /// </summary>
    void OnDestroy()
    {
        mInstance = null;
        SceneManager.UnloadSceneAsync("Chat");
    }

    /// <summary>
    /// Resets the panel to its compact state with only the simple view active. The starting tab is
    /// Platoon when a BattlePreparation instance exists and All otherwise. OnShow also calls this.
    /// </summary>
    protected override void TransitionIn()
    {
        // move hidder
        {
            Vector3 pos = hidderRoot.localPosition;
            pos.y = -110;
            hidderRoot.localPosition = pos;
        }
        simpleView.gameObject.SetActive(true);
        detailView.gameObject.SetActive(false);
        playerMenu.gameObject.SetActive(false);
        purchaseSpeakerWnd.gameObject.SetActive(false);
        messageInput.defaultText = Localization2.Get("chat_input_click");
        // set default tab
		mPlatoonMode = BattlePreparation.Instance != null;
		if (mPlatoonMode)
		{
			SetTab(Tab.Platoon);
		}
		else
		{
			SetTab(Tab.All);
		}

        // Set Whisper tab not visible
        tabs[(int)Tab.Whisper].gameObject.SetActive(false);
        // The platoon tab button is visible only in platoon mode, matching the default tab chosen
        // above.
        tabs[(int)Tab.Platoon].gameObject.SetActive(mPlatoonMode);
    }

    /// <summary>
    /// DestroyImmediate runs OnDestroy at once, which unloads the Chat scene.
    /// </summary>
    protected override void TransitionOut()
    {
        DestroyImmediate(gameObject);
        mInstance = null;
    }

    #endregion

    #region methods

    /// <summary>
    /// The first call loads the scene additively, and its Start registers the instance; later calls
    /// only show hidderRoot through UIHider.
    /// </summary>
    public static void Show()
    {
        if (mInstance == null)
        {
            SceneManager.LoadScene("Chat", LoadSceneMode.Additive);
        }
        else
        {
            UIHider.Show(mInstance.hidderRoot, false);
        }
    }

    #endregion

    #region call backs

    public void OnButtonDetailShow()
    {
        simpleView.gameObject.SetActive(false);
        detailView.gameObject.SetActive(true);
    }

    public void OnButtonDetailHide()
    {
        simpleView.gameObject.SetActive(true);
        detailView.gameObject.SetActive(false);
        menuPlayerName.gameObject.SetActive(false);
    }

    /// <summary>
    /// Finds the pressed button's index in tabs; a button that is not in the array changes nothing.
    /// </summary>
    public void OnButtonSelectTab()
    {
        for (int i = 0; i < (int)Tab.NumTabs; ++i)
        {
            if (UIButton2.current == tabs[i])
            {
                SetTab((Tab)i);
                break;
            }
        }
    }

    /// <summary>
    /// Cycles the outgoing channel. World goes to Whisper when a whisper target is set, otherwise
    /// to Platoon in platoon mode, or it stays World. Whisper goes to Platoon or World, and Platoon
    /// goes to World. Speaker is left unchanged.
    /// </summary>
    public void OnButtonChannel()
    {
		switch (mType)
		{
			case ChatType.World:
				if (mWhisperTo != 0)
				{
					mType = ChatType.Whisper;
				}
				else if (!mPlatoonMode)
				{
					mType = ChatType.World;
				}
				else
				{
					mType = ChatType.Platoon;
				}
				break;
			case ChatType.Whisper:
				if (!mPlatoonMode)
				{
					mType = ChatType.World;
				}
				else
				{
					mType = ChatType.Platoon;
				}
				break;
			case ChatType.Platoon:
				mType = ChatType.World;
				break;
			default:
				break;
		}

		SetChatTypeUI();
	}

    /// <summary>
    /// Speaker and Whisper both resolve to Whisper when mWhisperTo is non-zero, and to World or
    /// Platoon by platoon mode otherwise. Calling this while in Speaker therefore leaves Speaker
    /// mode.
    /// </summary>
    public void SetChatTypeUI()
    {
        if (mType == ChatType.World)
        {
            SetType(ChatType.World);
        }
        else if (mType == ChatType.Speaker)
        {
            if (mWhisperTo != 0)
            {
                SetType(ChatType.Whisper, mWhisperTo);
            }
            else if (!mPlatoonMode)
			{
				SetType(ChatType.World);
			}
			else
			{
				SetType(ChatType.Platoon);
			}
        }
        else if (mType == ChatType.Whisper)
        {
            if (mWhisperTo != 0)
            {
                SetType(ChatType.Whisper, mWhisperTo);
            }
            else if (!mPlatoonMode)
			{
				SetType(ChatType.World);
			}
			else
			{
				SetType(ChatType.Platoon);
			}
        }
        else if (mType == ChatType.Platoon)
        {
            SetType(ChatType.Platoon);
        }
    }

    /// <summary>
    /// Empty input and text containing a censored word are not sent. Otherwise the text goes to the
    /// server with mType and mWhisperTo, and the input is cleared without waiting for a reply.
    /// </summary>
    public void OnButtonSendMessage()
    {
        if (messageInput.value == string.Empty)
        {
            return;
        }

		if (Censorship.ContainsCensoredWord(messageInput.value))
		{
			Notification.Show(Localization2.GetBold("chat_censored"), 1);
			return;
		}

        ServerUtils.ChatMessage((short)mType, messageInput.value, mWhisperTo);
        messageInput.value = string.Empty;
    }

    /// <summary>
    /// SetType writes mWhisperTo only for Whisper, so passing 0 here keeps the current whisper
    /// target.
    /// </summary>
    public void OnButtonSpeakerClick()
    {
        if (mType != ChatType.Speaker)
        {
            SetType(ChatType.Speaker, 0);
        }
    }

    public void OnButtonMenuDetail()
    {
        Popup.Show(Localization2.Get("work_in_progress"));
        playerMenu.gameObject.SetActive(false);
        mMenuPlayerID = 0;
    }

    public void OnButtonMenuWhisper()
    {
        SetType(ChatType.Whisper, mMenuPlayerID);
        playerMenu.gameObject.SetActive(false);
        mMenuPlayerID = 0;
    }

    /// <summary>
    /// Checks the contact, requested and requesting lookups in turn, showing a distinct popup for
    /// each match; the request is sent only when all three return null.
    /// </summary>
    public void OnButtonMenuAddContact()
    {
        if (LocalContacts.Get(mMenuPlayerID) != null)
        {
            Popup.Show(Localization2.Get("contact_query_exist_0"));
            return;
        }

        if (LocalContacts.GetRequested(mMenuPlayerID) != null)
        {
            Popup.Show(Localization2.Get("contact_query_exist_1"));
            return;
        }

        if (LocalContacts.GetRequesting(mMenuPlayerID) != null)
        {
            Popup.Show(Localization2.Get("contact_query_exist_2"));
            return;
        }

        Popup.Show(Localization2.Get("contact_query_success"));
        ServerUtils.ContactRequestByID(mMenuPlayerID);
        playerMenu.gameObject.SetActive(false);
        mMenuPlayerID = 0;
    }

    public void OnButtonPurchaseSpeakerOne()
    {
        // Costs 10 diamonds for one speaker and 100 for ten, matching amount * 10 in
        // PurchaseSpeaker's confirmation text.
        Price price = new Price();
        price.Add(Currency.Diamond, 10);
        if (!price.Affordable())
        {
            Popup.Show(price.UnaffordableString());
            return;
        }

        PurchaseSpeaker(1);
    }

    public void OnButtonPurchaseSpeakerTen()
    {
        Price price = new Price();
        price.Add(Currency.Diamond, 100);
        if (!price.Affordable())
        {
            Popup.Show(price.UnaffordableString());
            return;
        }

        PurchaseSpeaker(10);
    }

    /// <summary>
    /// Only asks for confirmation. The amount is boxed into the OK callback, and
    /// RequestPurchaseSpeaker sends the purchase.
    /// </summary>
    private void PurchaseSpeaker(short amount)
    {
        string notification = string.Format(
            Localization2.GetBold("chat_purchase_speaker_confirm"),
            amount.ToString(),
            (amount * 10).ToString());
        Notification.Show(notification, 2);
        Notification.SetCallbackOK(RequestPurchaseSpeaker, amount);
    }

    private void RequestPurchaseSpeaker(object obj)
    {
        // Unboxes the short passed as the callback argument in PurchaseSpeaker, so that argument
        // must be a boxed short.
        short amount = (short)obj;
        ServerUtils.SpeakerPurchase(amount);
        purchaseSpeakerWnd.gameObject.SetActive(false);
    }
    #endregion

    #region privates

    /// <summary>
    /// Does nothing when the tab is already selected. Otherwise it sets mType to the tab's channel,
    /// refreshes the labels, moves the selection marker onto the tab's button and hides the whisper
    /// tip when entering Whisper. It then shows only that tab's container and jumps its scroll view
    /// to the end without animation.
    /// </summary>
    void SetTab(Tab tab)
    {
        if (mTab != tab)
        {
            mTab = tab;

            switch (mTab)
            {
                case Tab.All:
                    mType = ChatType.World;
                    break;
                case Tab.Platoon:
                    mType = ChatType.Platoon;
                    break;
				case Tab.Whisper:
					mType = ChatType.Whisper;
					break;
				default:
                    break;
            }
            SetChatTypeUI();
            SetLabelTab();

            // tab
            tabSelect.localPosition = tabs[(int)tab].transform.localPosition;
            if (mTab == Tab.Whisper)
            {
                whisperTip.gameObject.SetActive(false);
            }

            // message display
            for (int i = 0; i < (int)Tab.NumTabs; ++i)
            {
                messageContainers[i].root.gameObject.SetActive(i == (int)mTab);
            }
            var container = messageContainers[(int)tab];
            GameUtility.MoveScrollEnd(container.scroll, false);
        }
    }

    void SetLabelTab()
    {
        messageInput.defaultText = Localization2.Get("chat_input_click");
    }

    /// <summary>
    /// Sets mType and the channel label. Speaker mode also shows the speaker count and opens the
    /// purchase window when the count is 0. The whisper name comes from
    /// AccountCache.RetrieveBrief(whisperTo).
    /// </summary>
    void SetType(ChatType type, int whisperTo = 0)
    {
        mType = type;

        // world
        if (type == ChatType.World)
        {
            channelType.text = Localization2.GetBold("chat_channel_world");
        }
        // speaker
        else if (type == ChatType.Speaker)
        {
            channelType.text = Localization2.GetBold("chat_channel_speaker");
        }
        // whisper
        else if (type == ChatType.Whisper)
        {
            channelType.text = Localization2.GetBold("chat_channel_whisper");
        }
        // platoon
        else if (type == ChatType.Platoon)
        {
            channelType.text = Localization2.GetBold("chat_channel_platoon");
        }

        // speaker
        if (type == ChatType.Speaker)
        {
            channelSpeakers.gameObject.SetActive(true);
            channelSpeakers.text = LocalAccount.Data.mSpeaker.ToString();
            purchaseSpeakerWnd.gameObject.SetActive(LocalAccount.Data.mSpeaker == 0);
        }
        else
        {
            channelSpeakers.gameObject.SetActive(false);
            purchaseSpeakerWnd.gameObject.SetActive(false);
        }

        // whisper
        if (type == ChatType.Whisper)
        {
            mWhisperTo = whisperTo;

            whisperToName.gameObject.SetActive(true);
            whisperToName.text = string.Format(
                Localization2.GetBold("chat_whisper_to_name"),
                AccountCache.RetrieveBrief(whisperTo).mName);
        }
        else
        {
            whisperToName.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Whispers addressed to the local account and all platoon messages take the simple view and
    /// restart the 5 s timer in Update. Such a whisper also lights the tip unless the Whisper tab
    /// is open. Speaker messages go into All and are otherwise only queued.
    /// </summary>
    void OnChat(Data.ChatMessage message)
    {
        AddChatMessage(Tab.All, message);

        if (message.mType == (int)ChatType.Whisper)
        {
            AddChatMessage(Tab.Whisper, message);
        }
        else if (message.mType == (int)ChatType.Platoon)
        {
            AddChatMessage(Tab.Platoon, message);
        }

        if (message.mType == (int)ChatType.Platoon)
        {
            SetSimpleMessage(message);
            mWhisperDisplayTime = Time.time;
        }
        else if (message.mType == (int)ChatType.Whisper && message.mWhisperTo == LocalAccount.Data.mAccountID)
        {
            SetSimpleMessage(message);
            mWhisperDisplayTime = Time.time;

            if (mTab != Tab.Whisper)
            {
                whisperTip.gameObject.SetActive(true);
            }
        }
        else if (message.mType == (int)ChatType.Speaker)
        {
            mSpeakerDisplayWaitList.Add(message);
        }
    }

    /// <summary>
    /// The error code is not read; the same localized client line is added to the current tab.
    /// </summary>
    void OnChatError(short errCode)
    {
        // show a client error message
        Data.ChatMessage message = new Data.ChatMessage();
        message.mType = (int)ChatType.Client;
        message.mMessage = Localization2.Get("chat_error_nocharacter");
        AddChatMessage(mTab, message);
    }

    /// <summary>
    /// Once a tab holds more than 30 items, the oldest is destroyed before the new one is added, so
    /// a list peaks at 31: with 31 items, adding one removes one and ends at 31. Only the visible
    /// tab scrolls to the new message with animation.
    /// </summary>
    void AddChatMessage(Tab tab, Data.ChatMessage message)
    {
        MessagesContainer container = messageContainers[(int)tab];
        List<ChatMessageItem> items = mItems[(int)tab];

        // remove some old messages if too many
        if (items.Count > 30)
        {
            ChatMessageItem item = items[0];
            items.Remove(item);
            DestroyImmediate(item.gameObject);

            container.table.Reposition();
            GameUtility.MoveScrollEnd(container.scroll, false);
        }

        GameObject g = Instantiate(messageTemplate);
        g.transform.SetParent(container.table.transform, false);
        ChatMessageItem item_ = g.GetComponent<ChatMessageItem>();
        item_.Set(message);
        items.Add(item_);

        container.table.Reposition();
        if (mTab == tab)
        {
            GameUtility.MoveScrollEnd(container.scroll, true);
        }
    }

    /// <summary>
    /// Builds one line with color tags. The header, in [ED9E01FF], names the whisper sender, the
    /// whisper target or the sender; the message body, in [7CCEFDFF], is passed through
    /// TrimAndEntailString with 20. A null message hides the label.
    /// </summary>
    void SetSimpleMessage(Data.ChatMessage message)
    {
        if (message != null)
        {
            simpleContent.gameObject.SetActive(true);

            string displayText = "[ED9E01FF]";
            if (message.mType == (int)ChatType.Whisper)
            {
                if (message.mWhisperTo == LocalAccount.Data.mAccountID)
                {
                    displayText += string.Format(Localization2.Get("chat_whisper_from_name"), message.mSender);
                }
                else
                {
                    displayText += string.Format(Localization2.Get("chat_whisper_to_name"),
                        AccountCache.RetrieveBrief(message.mWhisperTo).mName);
                }
            }
            else
            {
                displayText += string.Format(Localization2.Get("chat_sender_name"), message.mSender);
            }
            displayText += "[7CCEFDFF]";
            displayText += GameUtility.Bold(GameUtility.TrimAndEntailString(message.mMessage, 20));
            simpleContent.text = GameUtility.Bold(displayText);
        }
        else
        {
            simpleContent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clicking the same sender again, or your own message, closes the menu. Any other sender opens
    /// it with their cached name, and the ID is stored for the menu buttons.
    /// </summary>
    void OnMessageClick(int senderID)
    {
        if (mMenuPlayerID == senderID || senderID == LocalAccount.Data.mAccountID)
        {
            playerMenu.gameObject.SetActive(false);
            mMenuPlayerID = 0;
        }
        else
        {
            menuPlayerName.text = AccountCache.RetrieveBrief(senderID).mName;
            playerMenu.gameObject.SetActive(true);
            mMenuPlayerID = senderID;
        }
    }

    /// <summary>
    /// Refreshes only in Speaker mode. The purchase window opens when the count is 0 but is not
    /// closed here when the count rises.
    /// </summary>
    void OnSpeakerUpdate()
    {
        if (mType == ChatType.Speaker)
        {
            channelSpeakers.text = LocalAccount.Data.mSpeaker.ToString();
            if (LocalAccount.Data.mSpeaker == 0)
            {
                purchaseSpeakerWnd.gameObject.SetActive(true);
            }
        }
    }

    public void OnShow()
    {
        TransitionIn();
    }

    #endregion

    #region members

    private bool mPlatoonMode;
    private static float MinSpeakerDisplayDuration = 3;
    private static float MaxSpeakerDisplayDuration = 40;
    private static float MaxWhisperDisplayDuration = 5;

    private static ChatPanel mInstance;

    /// <summary>
    /// NumTabs means no tab is selected yet, so the first SetTab call always applies.
    /// </summary>
    private Tab mTab = Tab.NumTabs;
    private List<ChatMessageItem>[] mItems = new List<ChatMessageItem>[(int)Tab.NumTabs];

    private ChatType mType = 0;
    /// <summary>
    /// Account ID of the whisper target; 0 means none, and the channel logic then picks World or
    /// Platoon.
    /// </summary>
    private int mWhisperTo = 0;
    private Data.ChatMessage mSpeakerDisplay;
    private float mSpeakerDisplayTime = 0;
    private Data.ChatMessage mWhisperDisplay;
    private float mWhisperDisplayTime = 0;
    /// <summary>
    /// Speaker messages wait here in arrival order; Update shows the head and removes it.
    /// </summary>
    private List<Data.ChatMessage> mSpeakerDisplayWaitList = new List<Data.ChatMessage>();

    private int mMenuPlayerID = 0;

    #endregion
}
