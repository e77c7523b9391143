/*
 * One raffle slot tile. Setup shows the reward's name and icon, hides the selection sprite and
 * stops its alpha tween. The container then toggles visibility, the tween and alpha during a spin.
 */
using UnityEngine;

public class StoreSlotItem : MonoBehaviour
{
    public UILabel pTitle;
    public UISprite pSelect;
    public RewardItem pRewardItem;

    private TweenAlpha mSelectSpriteTween;

    public void Setup(DataStructure.Reward reward)
    {
        pTitle.text = reward.ToString();
        pSelect.gameObject.SetActive(false);
        // Setup must run before the tween setter, which uses this cached component.
        mSelectSpriteTween = pSelect.GetComponent<TweenAlpha>();
        mSelectSpriteTween.enabled = false;

        pRewardItem.SetMailReward(reward);
        // Only vehicle and staff rewards keep the icon border.
        if (reward.mType != RewardType.Vehicle && reward.mType != RewardType.Staff)
        {
            pRewardItem.border.gameObject.SetActive(false);
        }
    }

    public void SetSelectSpriteAlpha(float value)
    {
        pSelect.alpha = value;
    }

    public void SetSelectSpriteActive(bool value)
    {
        pSelect.gameObject.SetActive(value);
    }

    public void SetSelectSpriteTweenAlphaEnable(bool value)
    {
        mSelectSpriteTween.enabled = value;
    }
}
