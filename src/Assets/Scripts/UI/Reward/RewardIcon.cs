/*
 * Writes the reward's text to the amount label; the icon stays untouched.
 */
using UnityEngine;

public class RewardIcon : MonoBehaviour
{
    public UISprite icon;
    public UILabel amount;

    public void Set(DataStructure.Reward reward)
    {
        amount.text = reward.ToString();
    }
}
