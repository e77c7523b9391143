/*
 * Drives the online-reward widget. Start subscribes to OnlineRewardsUpdate and applies the current
 * state once. Each later update switches between the countdown, the redeemable marker and a dimmed
 * finished look, and plays a fly-in effect when the tier rises. Update rewrites the countdown
 * every frame while a reward is pending. The button either asks the server to redeem or shows a
 * notification explaining the next reward or the limit.
 */
using UnityEngine;

public class OnlineRewardInterface : MonoBehaviour
{
    public UILabel timer;
    public GameObject timerRoot;
    public GameObject redeemable;

    /// <summary>
    /// Starts at short.MaxValue so the first update, called from Start, can never look like a tier
    /// increase and play the effect.
    /// </summary>
    short mCurrentTier = short.MaxValue;

    void Start()
    {
        Events.Subscribe(EventEnum.OnlineRewardsUpdate, OnOnlineRewardsUpdate);

        // Applies the current state right away instead of waiting for the first event.
        OnOnlineRewardsUpdate();
    }

    void Update()
    {
        // Refresh visuals:
        if (LocalRewards.onlineRewardTier < 6
            && !LocalRewards.onlineRewardRedeemable
            )
        {
            long seconds = LocalRewards.onlineRewardRemainingSeconds;
            // Clamps an overdue timer to 0 so the label reads zero instead of a negative time.
            if (seconds < 0)
            {
                seconds = 0;
            }
            timer.text = GameUtility.Bold(GameUtility.TimeStringWithColon(seconds));
        }
    }

    public void OnButtonOnlineReward()
    {
        if (LocalRewards.onlineRewardRedeemable)
        {
            ServerUtils.OnlineRewardRedeem();
        }
        else
        {
            string text = string.Empty;
            if (LocalRewards.onlineRewardTier < 6)
            {
                DataStructure.Reward reward = LocalRewards.GetOnlineReward(LocalRewards.onlineRewardTier);
                text = Localization2.GetBold("rewards_online_expla").Replace("{0}", reward.ToString());
            }
            else
            {
                text = Localization2.GetBold("rewards_online_limit");
            }

            Notification.Show(text, 1);
        }
    }

    void OnOnlineRewardsUpdate()
    {
        // Handle reward increment effects:
        if (LocalRewards.onlineRewardTier > mCurrentTier)
        {
            // mCurrentTier still holds the previous tier here, so the effect names that tier's
            // reward, e.g. a rise from 2 to 3 shows tier 2's reward.
            DataStructure.Reward reward = LocalRewards.GetOnlineReward(mCurrentTier);
            string rewardText = Localization2.Get("rewards_online_reward") + ": " + reward.ToString();

            TextFlyInEffect.Play(
                GameUtility.BoldItalic(Localization2.Get("reward_redeem_finished")),
                GameUtility.RewardRedeemTextEffectColor,
                0.2f
                );
            TextFlyInEffect.AddComplementary(
                GameUtility.Bold(rewardText),
                GameUtility.RewardRedeemTextEffectComplementaryColor
                );
            TextFlyInEffect.Fade(1.0f);
        }
        mCurrentTier = LocalRewards.onlineRewardTier;

        if (LocalRewards.onlineRewardTier >= 6)
        {
            timerRoot.SetActive(false);
            redeemable.SetActive(false);
            GetComponent<UIRect>().alpha = 0.7f;
        }
        else
        {
            GetComponent<UIRect>().alpha = 1.0f;
            if (LocalRewards.onlineRewardRedeemable)
            {
                timerRoot.SetActive(false);
                redeemable.SetActive(true);
            }
            else
            {
                timerRoot.SetActive(true);
                redeemable.SetActive(false);
            }
        }
    }
}
