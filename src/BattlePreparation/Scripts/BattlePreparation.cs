/*
 * Platoon lobby screen, loaded as an additive scene and unloaded when destroyed. Show either
 * refreshes the live instance or loads the scene; Start sets the title, subscribes to platoon
 * events and fills the slots. Slot 0 always shows the local player and the leader goes in slot 1.
 * Other members follow from slot 1 or 2, and the remaining slots show pending invites whose
 * `inviting` value is a non-negative ID. Entering a game needs every member to be prepared, and
 * only the leader sends the queue request.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;

public class BattlePreparation : UISystem
{
    private static BattlePreparation mInstance;

    public static BattlePreparation Instance
    {
        get
        {
            return mInstance;
        }
    }

    public UILabel title;
    public BattlePreparationItem[] slots;

    public UILabel buttonFightingText;

    public Transform roomRoot;
    public InvitePanel2 inviteRoot;
    public LoadoutInspector loadoutInspector;
    public UIButton2 buttonLoadoutEditor;


    public static bool mReady = true;

    private int mNumInvites;

    private GameObject mLoadoutEffect;

    public UILabel CouldInviteLabel;
    public UILabel MatchLabel;
    void Awake() 
	{
        mInstance = this;
	}

	void Start () 
	{
        // The localization key is "mode_" followed by the mode's enum name.
        title.text = Localization2.GetBold("mode_" + LocalPlatoon.Mode.ToString());
        TransitionIn();
		
        Events.Subscribe(EventEnum.PlatoonOtherJoin, OnMemberJoin);
        Events.Subscribe<bool>(EventEnum.PlatoonCancel, OnPlatoonCancel);
        Events.Subscribe<int, short>(EventEnum.PlatoonInviteReply, OnPlatoonInviteReply);
        Events.Subscribe(EventEnum.PlatoonRoomRefresh, OnRoomRefresh);

        roomRoot.gameObject.SetActive(true);
        // Offers only the free places: with 3 places and 1 member, 2 invites.
        inviteRoot.Show(Defines.MaxPlatoonMembers - LocalPlatoon.Members.Count, InviteCallback);
        loadoutInspector.gameObject.SetActive(false);

        RefresMember();
        RefreshCouldInviteLabelText();
        RefreshLoadoutExpandable();

        // Only Deathmatch and Competitive set MatchLabel; other modes leave its text unchanged.
        switch(ModeSelection.CurrentMode)
        {
            case GameMode.Deathmatch:
                MatchLabel.text = Localization2.GetBoldAndItalic("mode_0");
                break;
            case GameMode.Competitive:
                MatchLabel.text = Localization2.GetBoldAndItalic("mode_1");
                break;
        }

        ChatPanel.Show();
	}

    void OnRoomRefresh()
    {
        RefresMember();
        RefreshCouldInviteLabelText();
    }

    void OnDestroy()
    {

        mInstance = null;

        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("BattlePreparation");

    }

	void Update () 
	{
        // Recounted every frame, and an expired invite empties its slot first. The loop assumes
        // slots has at least MaxPlatoonMembers entries.
        mNumInvites = 0;
        for (int i = 0; i < Defines.MaxPlatoonMembers; ++i)
        {
            if (slots[i].InviteExpired())
            {
                slots[i].SetData(null);
            }
            if (slots[i].inviting >= 0)
            {
                ++mNumInvites;
            }
        }
	}

    void OnBattleTankUpdate()
    {
        RefreshSelf();
        RefreshLoadoutExpandable();
    }

    public void OnButtonBack()
    {
        // With other members present, leaving needs confirmation and also clears the local
        // platoon; a lone player leaves at once.
        if (LocalPlatoon.Members.Count > 1)
        {
            Notification.Show(GameUtility.Bold(Localization2.Get("battleprepare_leave")), Notification.Buttons.OKCancel);
            Notification.SetCallbackOK((object data) =>
            {
                ServerUtils.PlatoonLeave();
                LocalPlatoon.Clear();
                Remove();
            });
        }
        else
        {
            ServerUtils.PlatoonLeave();
            Remove();
        }
    }

    public void RefreshCouldInviteLabelText()
    {
        if (LocalPlatoon.IsLeader(LocalAccount.Data.mAccountID))
        {
            buttonLoadoutEditor.gameObject.SetActive(true);
        }
        else
        {
            buttonLoadoutEditor.gameObject.SetActive(false);
        }

        // The label lists ladder names around the player's segment. Segment 1 gives names 0 and 1.
        // Segments 2 to 5 give the three names ending at that segment, so segment 3 gives names 1,
        // 2 and 3. Segments 6 and 7 give names 4 and 5. Any other value leaves the label empty.
        LadderTable.Data table = LadderTable.GetWithPoints(LocalLadder.Data.mPoint, LocalLadder.Data.mRoundDown);
        CouldInviteLabel.gameObject.SetActive(ModeSelection.CurrentMode == GameMode.Competitive);
        string segmentLabel = string.Empty;
        if (table.mSegment == 1)
        {
            segmentLabel = Localization2.GetBold("ladder_name_0") + " " + Localization2.GetBold("ladder_name_1");
        }
        else if (table.mSegment == 2)
        {
            segmentLabel = Localization2.GetBold("ladder_name_0") + " " + Localization2.GetBold("ladder_name_1") + " "+ Localization2.GetBold("ladder_name_2");
        }
        else if (table.mSegment == 3)
        {
            segmentLabel = Localization2.GetBold("ladder_name_1") + " " + Localization2.GetBold("ladder_name_2") + " " + Localization2.GetBold("ladder_name_3");
        }
        else if (table.mSegment == 4)
        {
            segmentLabel = Localization2.GetBold("ladder_name_2") + " " + Localization2.GetBold("ladder_name_3") + " " + Localization2.GetBold("ladder_name_4");
        }
        else if (table.mSegment == 5)
        {
            segmentLabel = Localization2.GetBold("ladder_name_3") + " " + Localization2.GetBold("ladder_name_4") + " " + Localization2.GetBold("ladder_name_5");
        }
        else if (table.mSegment == 6 || table.mSegment == 7)
        {
            segmentLabel = Localization2.GetBold("ladder_name_4") + " " + Localization2.GetBold("ladder_name_5");
        }
        CouldInviteLabel.text = segmentLabel;
    }

    public void OnButtonEnterGame()
    {
        // A single unprepared member stops the request and shows a popup.
        bool isReady = true;
        List<DataStructure.PlatoonMember> members = LocalPlatoon.Members;
        for (int i = 0; i < members.Count; ++i)
        {
            if (!LocalPlatoon.IsPrepared(members[i].mAccountID))
            {
                isReady = false;
                break;
            }
        }
        if (!isReady)
        {
            Popup.Show(Localization2.Get("battle_waitforready"));
            return;
        }
        // Non-leaders pass the ready check but send nothing.
        if (LocalPlatoon.IsLeader(LocalAccount.Data.mAccountID))
        {
            Queueing.QueueUp(ModeSelection.CurrentMode);
        }
    }

    public void OnButtonInvite()
    {
        if (LocalPlatoon.IsLeader(LocalAccount.Data.mAccountID))
        {
            inviteRoot.Show(Defines.MaxPlatoonMembers - LocalPlatoon.Members.Count, InviteCallback);
        }
    }

    /// <summary>
    /// Drops targets that already sit in a slot as a member or as a pending invite. It sends the
    /// rest in one request, then gives each sent target the first empty slot, meaning one with no
    /// data and no invite.
    /// </summary>
    void InviteCallback(int[] inviteTargets)
    {
        List<int> validInvites = new List<int>(inviteTargets);
        List<int> invalidInvites = new List<int>();
        for (int i = 0; i < inviteTargets.Length; ++i)
        {
            for (int j = 0; j < Defines.MaxPlatoonMembers; ++j)
            {
                // && binds tighter than ||, so a target is invalid if it matches a slot's member
                // or that slot's pending invite.
                if (slots[j].Data != null && slots[j].Data.mAccountID == inviteTargets[i] || slots[j].inviting == inviteTargets[i])
                {
                    invalidInvites.Add(inviteTargets[i]);
                    break;
                }
            }
        }
        for (int i = 0; i < invalidInvites.Count; ++i)
        {
            // List.Remove drops one occurrence per call, and an invalid target is listed once per
            // appearance in inviteTargets, so every copy is removed.
            validInvites.Remove(invalidInvites[i]);
        }

        ServerUtils.PlatoonInvite(validInvites.ToArray());
        for (int i = 0; i < validInvites.Count; ++i)
        {
            for (int j = 0; j < Defines.MaxPlatoonMembers; ++j)
            {
                // Scanning stops at the first slot already showing this target, so a target listed
                // twice still takes only one slot. If no slot is free, the invite is sent but not
                // shown.
                if (slots[j].Data != null && slots[j].Data.mAccountID == validInvites[i])
                {
                    break;
                }
                else if (slots[j].inviting == validInvites[i])
                {
                    break;
                }
                else if (slots[j].Data == null && slots[j].inviting < 0)
                {
                    slots[j].SetInviting(validInvites[i], Defines.MaxInviteWaitingTime);
                    break;
                }
            }
        }
    }

    void RefreshSelf()
    {
        DataStructure.PlatoonMember self = LocalPlatoon.GetMember(LocalAccount.Data.mAccountID);
        for (int i = 0; i < Defines.MaxPlatoonMembers; ++i)
        {
        }
        slots[0].SetData(self);
    }

    public void RefresMember()
    {
        List<DataStructure.PlatoonMember> members = LocalPlatoon.Members;
        DataStructure.PlatoonMember self = LocalPlatoon.GetMember(LocalAccount.Data.mAccountID);
        // The leader is the local player in slot 0, so a leader's other members start at slot 1;
        // otherwise slot 1 belongs to the leader and they start at slot 2.
        int slotMemberIndex = LocalPlatoon.IsLeader(self) ? 1 : 2;

        for (int i = 0; i < members.Count; ++i)
        {
            if (members[i].mAccountID == LocalAccount.Data.mAccountID)
            {
                slots[0].SetData(members[i]);
            }
            else if (LocalPlatoon.IsLeader(members[i]))
            {
                slots[1].SetData(members[i]);
            }
            else
            {
                // If the target slot holds an invite, invites shift up to keep the pending list
                // contiguous. With slot 1 inviting A, slot 2 inviting B and member B joining, the
                // scan from the top finds B in slot 2 and copies A into it. Slot 1 then shows B as
                // a member.
                if (slots[slotMemberIndex].inviting >= 0)
                {
                    bool isShift = false;
                    for(int iterator = Defines.MaxPlatoonMembers - 1; iterator > slotMemberIndex; --iterator)
                    {
                        if(slots[iterator].inviting == members[i].mAccountID)
                        {
                            isShift = true;
                        }
                        if(isShift)
                        {
                            slots[iterator].SetInviting(slots[iterator - 1].inviting, slots[iterator - 1].remainingTime);
                        }
                    }
                }
                slots[slotMemberIndex].SetData(members[i]);
                slotMemberIndex++;
            }
        }
        // Slots past the last member are emptied unless they still hold a pending invite.
        for (int i = slotMemberIndex; i < slots.Length; ++i)
        {
            if (slots[i].inviting < 0)
            {
                slots[i].SetData(null);
            }
        }
    }

	void RefreshLoadoutExpandable () 
	{
	}

    void OnMemberJoin()
    {
        RefresMember();
    }

    public void OnButtonLoadout()
    {
    }

    public void OnBattleVehicleBackgroundClick()
    {
        loadoutInspector.Hide();
    }

    protected override void TransitionIn()
    {
        UIHider.Hide(UIHider.Layer.BottomBar, true);
        UIHider.HideImmediately(transform);
        UIHider.Show(transform);
        Bokeh.SetIn();
    }

    protected override void TransitionOut()
    {
        mInstance = null;
        Bokeh.Lift();
        UIHider.Hide(transform);
        // When the ladder panel is open, the chat is hidden instead of bringing back the bottom
        // bar.
        if (null == LadderPanel.Instance)
        {
            UIHider.Show(UIHider.Layer.BottomBar, true);
        }
        else
        {
            UIHider.Hide(ChatPanel.instance.hidderRoot);
        }
        // The object is destroyed 0.3 s later rather than at once.
        Destroy(this.gameObject, 0.3f);
    }

    static public void Show()
    {
        // Does nothing while a game is running.
        if (Matchup.inGame)
        {
            return;
        }
        if (null != mInstance)
        {
            mInstance.RefresMember();
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("BattlePreparation", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
        Debug.Log("battle preparation show().");
    }

    void OnPlatoonCancel(bool iamleader)
    {
        Remove();
    }

    /// <summary>
    /// Maps a known error code to a popup naming the invitee, with an empty name if the brief is
    /// not cached. Any other code shows nothing and leaves the slots unchanged.
    /// </summary>
    void OnPlatoonInviteReply(int accountId, short errCode)
    {
        string name = string.Empty;
        DataStructure.AccountBrief brief = AccountCache.RetrieveBrief(accountId);
        if (brief != null) name = brief.mName;

        string message = string.Empty;
        if (errCode == (short)ErrorCode.PlatoonInviteeBusy)
        {
            message = string.Format(Localization2.Get("platoon_invitee_busy"), name);
        }
        else if (errCode == (short)ErrorCode.PlatoonInviteeReject)
        {
            message = string.Format(Localization2.Get("platoon_invitee_reject"), name);
        }
        else if (errCode == (short)ErrorCode.PlatoonInviteeInPlatoon)
        {
            message = string.Format(Localization2.Get("platoon_invitee_in_latoon"), name);
        }
        else if (errCode == (short)ErrorCode.PlatoonInviteeLadderLock)
        {
            message = string.Format(Localization2.Get("platoon_invitee_level_lock"), name);
        }
        else if (errCode == (short)ErrorCode.PlatoonInviteeAlready)
        {
            message = string.Format(Localization2.Get("platoon_invitee_already"), name);
        }
        else if (errCode == (short)ErrorCode.PlatoonInviteeSegmentLock)
        {
            message = string.Format(Localization2.Get("ladder_invite_invalid"), name);
        }

        if (message != string.Empty)
        {
            Popup.Show(message);

            bool rear = false;
            bool have = false;
            // Removes the refused invite among slots 0 to 2 by shifting later invites down. With
            // slot 1 inviting A, slot 2 inviting B and a reply for A, slot 1 takes B. Because no
            // free slot was seen, slot 2 is then cleared after the loop.
            for (int i = 0; i < 2; ++i)
            {
                if (slots[i].inviting == accountId)
                    rear = true;

                if (slots[i + 1].inviting < 0)
                    have = true;

                if (rear)
                {
                    if (have)
                        slots[i].SetData(null);
                    else
                        slots[i].SetInviting(slots[i + 1].inviting, slots[i + 1].remainingTime);
                }
            }
            if (rear && !have)
                slots[2].SetData(null);
        }
    }
}
