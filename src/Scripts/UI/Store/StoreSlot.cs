/*
 * Drives the raffle slot screen. Start wires up the container, the one-pull and five-pull buttons
 * (60 and 270 tickets) and the spring gauge, then restores today's pull count from PlayerPrefs. A
 * click disables both buttons and sends a Raffle request. The reply updates the stored total and
 * the gauge and starts the container's spin. The container's finish callback re-enables the
 * buttons after 0.3 s and shows the rewards. Automatic tank display in ShowRewards is off while
 * this screen is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Event = EventEnum;

public class StoreSlot : MonoBehaviour
{
    public StoreSlotContainer pSlotContainer;
    public StoreSlotBtn pSlotBtnOne;
    public StoreSlotBtn pSlotBtnFive;
    public StoreSlotSpring pSlotSpring;

    public UILabel  leftTimesLabel;

    /// <summary>
    /// Time of the last recorded raffle. A value of 0 means none is known, which turns off the day
    /// rollover check in Update.
    /// </summary>
    long mLastRaffleTime;
    int mTodayRaffleTimes;

    public const string RaffleTimeKey = "raffle_time";
    public const string RaffleTimesKey = "raffle_times";
    
    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.Raffle, OnMsgRaffle);

        pSlotContainer.Setup(this);
        pSlotBtnOne.Setup(this, 60, 1);
        pSlotBtnFive.Setup(this, 270, 5);
        pSlotSpring.Setup(this, LocalAccount.Data.mRaffleTimes);

        ShowRewards.SetShowTankAuto(false);
        
        InitialRaffleTimes();
        RefreshLeftTimes();
    }

    void Update()
    {
        if (mLastRaffleTime != 0)
        {
            bool isSameDay = GameUtility.IsSameDay(Timer.sysTime, mLastRaffleTime);
            // Resets the counter when the clock passes into a new day while the screen stays open.
            if (!isSameDay && mTodayRaffleTimes != 0)
            {
                mTodayRaffleTimes = 0;
                RefreshLeftTimes();
            }
        }
    }

    void OnEnable()
    {
        ShowRewards.SetShowTankAuto(false);
    }

    void OnDisable()
    {
        ShowRewards.SetShowTankAuto(true);
    }

    void OnDestroy()
    {
        ShowRewards.SetShowTankAuto(true);
    }

    void OnMsgRaffle(BinaryReader br)
    {
        // Reply layout, all Int16: the total raffle count, the number of rewards, then that many
        // 1-based slot ids.
        short result = br.ReadInt16();
        short count = br.ReadInt16();
        List<short> rewards = new List<short>();
        for (short i = 0; i < count; i++)
        {
            short reward = br.ReadInt16();
            rewards.Add(reward);
        }
        LocalAccount.Data.mRaffleTimes = result;
        pSlotSpring.Refresh(result);
        pSlotContainer.OnRecvRewards(rewards);

        // Today's tally grows by the number of rewards in the reply, not by the requested pull
        // count.
        WriteRaffleTimes(count);
        RefreshLeftTimes();
    }

    private void SetSlotBtnEnableDelay()
    {
        pSlotBtnOne.SetButtonEnable(true);
        pSlotBtnFive.SetButtonEnable(true);
    }

    public void OnSlotContainerAnimationFinished()
    {
        // Invoke finds the method by name, so renaming SetSlotBtnEnableDelay breaks this delay.
        Invoke("SetSlotBtnEnableDelay", 0.3f);
        ShowRewards.Show(pSlotContainer.Rewards());
    }

    public void OnButtonSlotClicked(short times)
    {
        pSlotBtnOne.SetButtonEnable(false);
        pSlotBtnFive.SetButtonEnable(false);

        NetPacket packet = NetPacket.Create(UserMessage.Raffle);
        packet.Push(times);
        Servers.Forward.Send(packet);
    }

    private void InitialRaffleTimes()
    {
        if (PlayerPrefs.HasKey(RaffleTimeKey) && PlayerPrefs.HasKey(RaffleTimesKey))
        {
            string lastTimeString = PlayerPrefs.GetString(RaffleTimeKey);
            mLastRaffleTime = long.Parse(lastTimeString);
            bool isSameDay = GameUtility.IsSameDay(Timer.sysTime, mLastRaffleTime);

            // A stored count from an earlier day is ignored, leaving today's count at 0.
            if (isSameDay)
            {
                mTodayRaffleTimes = PlayerPrefs.GetInt(RaffleTimesKey);
            }
        }
    }

    private void RefreshLeftTimes()
    {
        // Example: 5 pulls today gives 99 - 5 = 94, though the label is hidden right after.
        int leftTimes = 99 - mTodayRaffleTimes;
        leftTimesLabel.text = string.Format(Localization2.GetBold("shop_left_times"), leftTimes.ToString());
		leftTimesLabel.gameObject.SetActive(false);
    }

    private void WriteRaffleTimes(short times)
    {
        long sysTime = Timer.sysTime;
        
        bool isSameDay = GameUtility.IsSameDay(sysTime, mLastRaffleTime);

        if (!isSameDay) mTodayRaffleTimes = 0;

        mTodayRaffleTimes += times;
        mLastRaffleTime = sysTime;

        PlayerPrefs.SetString(RaffleTimeKey, sysTime.ToString());
        PlayerPrefs.SetInt(RaffleTimesKey, mTodayRaffleTimes);
    }
}
