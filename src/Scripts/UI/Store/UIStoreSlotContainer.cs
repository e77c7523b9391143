/*
 * Spin animation over the slot items, where each item shows the raffle reward whose id equals its
 * 1-based position. OnRecvRewards copies the server's slot ids and starts a coroutine that moves
 * the highlight round the ring. It first takes a fixed number of steps, then keeps going until
 * every rewarded slot has been landed on, pausing and flashing at each hit. When it ends it tells
 * StoreSlot, which reads the rewards back through Rewards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreSlotContainer : MonoBehaviour
{
    public StoreSlotItem[] pSlotItems;
    public AudioSource pSource;

    private StoreSlot mManager;
    /// <summary>
    /// 1-based index of the highlighted slot. It is kept between spins, so each spin starts where
    /// the last one stopped.
    /// </summary>
    private int mCurrentSelect;
    private const float mAnimateInterval = 0.05f;

    List<short> mRewards = new List<short>();

    public void Setup(StoreSlot mgr)
    {
        mManager = mgr;
        int itemCount = pSlotItems.Length;
        for (short i = 0; i < itemCount; i++)
        {
            pSlotItems[i].Setup(RewardTable.GetRaffleReward((short)(i + 1)).mReward);
        }
        mCurrentSelect = 1;
        pSlotItems[mCurrentSelect - 1].SetSelectSpriteActive(true);
        ABM.Bind("audio/sfx", "raffle_spinning", pSource);

    }

    public void OnRecvRewards(List<short> rewards)
    {
        mRewards.Clear();
        foreach (short reward in rewards)
        {
            mRewards.Add(reward);
        }

        StartCoroutine(ShowRewardsAnimation());
    }

    IEnumerator ShowRewardsAnimation()
    {
        List<short> rewardsTemp = new List<short>();
        foreach (short reward in mRewards)
        {
            rewardsTemp.Add(reward);
        }

        // Example: with 8 slots, a single reward gets 16 warm-up steps and several rewards get 8.
        int roundCount = (rewardsTemp.Count == 1) ? pSlotItems.Length * 2 : pSlotItems.Length;
        for (int i = 0; i < roundCount; i++)
        {
            if (!pSource.isPlaying)
            {
                pSource.Play();
            }

            pSlotItems[mCurrentSelect - 1].SetSelectSpriteActive(false);
            mCurrentSelect++;
            // Wraps within 1..Length. With 8 slots, 8 + 1 = 9 becomes 9 % 8 = 1, and 7 + 1 = 8
            // becomes 0, which is mapped back to 8.
            mCurrentSelect %= pSlotItems.Length;
            if (mCurrentSelect == 0) mCurrentSelect = pSlotItems.Length;
            pSlotItems[mCurrentSelect - 1].SetSelectSpriteActive(true);

            yield return new WaitForSeconds(mAnimateInterval);
        }

        while (rewardsTemp.Count > 0)
        {
            if (!pSource.isPlaying)
            {
                pSource.Play();
            }

            pSlotItems[mCurrentSelect - 1].SetSelectSpriteActive(false);
            mCurrentSelect++;
            mCurrentSelect %= pSlotItems.Length;
            if (mCurrentSelect == 0) mCurrentSelect = pSlotItems.Length;
            pSlotItems[mCurrentSelect - 1].SetSelectSpriteActive(true);

            // Duplicate ids are removed one per hit, so the same slot must be reached again for
            // each copy.
            if (rewardsTemp.Contains((short)mCurrentSelect))
            {
                if (pSource.isPlaying)
                {
                    pSource.Stop();
                }

                SoundEffect.Play(SfxLibrary.Get("raffle_hit"));

                pSlotItems[mCurrentSelect - 1].SetSelectSpriteTweenAlphaEnable(true);
                yield return new WaitForSeconds(1.2f);
                pSlotItems[mCurrentSelect - 1].SetSelectSpriteTweenAlphaEnable(false);


                rewardsTemp.Remove((short)mCurrentSelect);
            }
            else
            {
                // Steps that are not hits run at 60% of the warm-up interval, which is 0.03 s.
                yield return new WaitForSeconds(mAnimateInterval * 0.6f);
            }
        }

        pSlotItems[mCurrentSelect - 1].SetSelectSpriteAlpha(1f);

        mManager.OnSlotContainerAnimationFinished();
    }

    public List<DataStructure.Reward> Rewards()
    {
        List<DataStructure.Reward> rewards = new List<DataStructure.Reward>();
        foreach (short index in mRewards)
        {
            rewards.Add(RewardTable.GetRaffleReward(index).mReward);
        }
        return rewards;
    }
}
