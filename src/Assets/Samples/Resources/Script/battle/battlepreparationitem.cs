/*
 * Drives one platoon slot in one of three states: a member, an empty slot, or a pending invite
 * with a countdown. SetData cancels any invite and fills the member view from the account cache,
 * or from the local account and ladder for the player's own slot. SetInviting shows the empty look
 * with a countdown, which Update ticks down in real time. InviteExpired lets the owner poll for
 * invites whose time has run out.
 */
using DataStructure;
using UnityEngine;


public class BattlePreparationItem : MonoBehaviour
{
    public GameObject inviteRoot;
    public UILabel inviteCountdown;
    public GameObject memberRoot;
    public UISprite HeadIcon;
    public GameObject isReadySprite;
    public GameObject isLeaderSprite;
    public UILabel nameLabel;
    public UILabel blueVip;
    private short mVehicleKind;
    private short mVehiclePhase;
    private PlatoonMember mData;
    /// <summary>
    /// Account id of the invited player, or -1 when no invite is pending.
    /// </summary>
    private int mInviting = -1;
    private float mTimer;
    private float mDisplayedTimer;

    public UISprite RankSprite;
    public UILabel RankName;
    public GameObject WaitRoot;
    public GameObject UnReadyBtn;
    public GameObject ReadyBtn;
    public GameObject TeamEmptyIcon;

    public PlatoonMember Data
    {
        get
        {
            return mData;
        }
    }

    public int inviting
    {
        get { return mInviting; }
    }

    public float remainingTime
    {
        get { return mTimer; }
    }

    private void Update()
    {
        if (mInviting >= 0)
        {
            mTimer -= RealTime.deltaTime;
            // The label changes only after the timer drifts more than one second from the last
            // shown value. Starting from 10, it next updates once the timer passes below 9, and
            // negative times show as 0.
            if (Mathf.Abs(mTimer - mDisplayedTimer) > 1)
            {
                mDisplayedTimer = mTimer;
                inviteCountdown.text = Mathf.Max(mDisplayedTimer, 0).ToString("N0");
            }
        }
    }

    public void SetData(PlatoonMember _data)
    {
        mInviting = -1;
        mData = _data;
        if (inviteCountdown)
        {
            inviteCountdown.gameObject.SetActive(false);
        }
        if (mData != null)
        {
            if (inviteRoot)
            {
                inviteRoot.SetActive(false);
            }
            memberRoot.SetActive(true);
            TeamEmptyIcon.SetActive(false);
            // set member data
            if (mData.mAccountID != LocalAccount.Data.mAccountID)
            {
                if (nameLabel)
                {
                    nameLabel.text = mData.mName;
                }
                AccountBrief ab = AccountCache.RetrieveBrief(mData.mAccountID);
                // Without a cached brief, the icon, rank and VIP fields keep their earlier values.
                if (ab != null)
                {
                    HeadIcon.spriteName = ab.mHeadIcon.ToString();

                    LadderTable.Data ladderdata = LadderTable.GetWithPoints(ab.mPoint, ab.mRoundDown);
                    RankName.text = Localization2.GetBold("ladder_" + (ab.mGrand ? ladderdata.mLevel + 1 : ladderdata.mLevel));
                    RankSprite.spriteName = "segment_" + (ab.mGrand ? ladderdata.mSegment + 1 : ladderdata.mSegment);
                    blueVip.text = GameUtility.GetBlueVipSpriteName(ab.mBlueVIP);
                }
            }
            else
            {

                nameLabel.text = LocalAccount.Data.mName;
                HeadIcon.spriteName = LocalAccount.Data.mAvatar.ToString();
                LadderTable.Data ladderdata = LadderTable.GetWithPoints(LocalLadder.Data.mPoint, LocalLadder.Data.mRoundDown);
                RankName.text = Localization2.GetBold("ladder_" + (LocalLadder.Data.mGrand ? ladderdata.mLevel + 1 : ladderdata.mLevel));
                RankSprite.spriteName = "segment_" + (LocalLadder.Data.mGrand ? ladderdata.mSegment + 1 : ladderdata.mSegment);
                blueVip.text = GameUtility.GetBlueVipSpriteName(LocalAccount.Data.mBluevip);
            }
            bool leader = LocalPlatoon.IsLeader(mData);
            bool prepared = LocalPlatoon.IsPrepared(mData.mAccountID);
            // The ready mark is never shown for the leader, who gets only the leader mark.
            isReadySprite.SetActive(prepared && !leader);
            isLeaderSprite.SetActive(leader);
            // The ready and unready buttons appear only on the local player's own slot, when that
            // player is not the leader, and each shows the opposite of the current ready state.
            if (LocalPlatoon.IsLeader(mData) || LocalAccount.Data.mAccountID != Data.mAccountID)
            {
                UnReadyBtn.SetActive(false);
                ReadyBtn.SetActive(false);
            }
            else
            {
                UnReadyBtn.SetActive(prepared);
                ReadyBtn.SetActive(!prepared);
            }
            // WaitRoot is shown for any member who is not prepared, including the leader.
            WaitRoot.SetActive(!prepared);
        }
        else
        {
            if (inviteRoot)
            {
                inviteRoot.SetActive(true);
            }
            memberRoot.SetActive(false);
            TeamEmptyIcon.SetActive(true);
        }
    }

    public void OnButtonCommence()
    {
        // Toggles readiness: a prepared member sends 0, an unprepared one sends 1, and the leader
        // sends nothing.
        bool prepared = LocalPlatoon.IsPrepared(mData.mAccountID);
        if (LocalPlatoon.IsLeader(LocalAccount.Data.mAccountID)) return;
        ServerUtils.PlatoonReady(prepared ? (short)0 : (short)1);
    }

    public void SetInviting(int accountId, float duration)
    {
        // A negative id cancels the invite and returns the slot to its empty look.
        if (accountId < 0)
        {
            SetData(null);
        }
        else
        {
            if (inviteRoot)
            {
                inviteRoot.SetActive(false);
            }
            memberRoot.SetActive(false);
            TeamEmptyIcon.SetActive(true);

            if (inviteCountdown)
            {
                inviteCountdown.gameObject.SetActive(true);
                inviteCountdown.text = duration.ToString("N0");
            }
            mInviting = accountId;
            mTimer = duration;
        }
    }

    public bool InviteExpired()
    {
        // Returns false while no invite is pending, even if the timer is still negative from an
        // earlier invite.
        return mInviting >= 0 && mTimer < 0;
    }
}
