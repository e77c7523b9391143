/*
 * Fills a reward entry with bold reward text, a "new" marker and one visual. Staff rewards get the
 * image plus a star grid; any other type gets an atlas sprite named by GameUtility.RewardSprite.
 * The unused widget is hidden.
 */
using UnityEngine;

public class RewardItem2 : MonoBehaviour
{
    public UISprite sprite;
    public UITexture image;
    public UILabel nameLabel;
    public UIGrid starGrid;
    public GameObject isNewObj;

    public void SetReward(DataStructure.Reward reward, bool isNew)
    {
        isNewObj.SetActive(isNew);

        nameLabel.text = GameUtility.Bold(reward.ToString());

        // The star grid is hidden by default and shown only for Staff.
        starGrid.gameObject.SetActive(false);
        UIWidget activeWidget = null;

        switch (reward.mType)
        {
            case RewardType.Staff:
                {
                    if (null != image)
                    {
                        activeWidget = image;
                        starGrid.gameObject.SetActive(true);
                    }
                    break;
                }
            default:
                {
                    if (null != sprite)
                    {
                        sprite.spriteName = GameUtility.RewardSprite(reward);
                        activeWidget = sprite;
                    }
                    break;
                }
        }

        // If the chosen widget is missing, activeWidget stays null and both existing widgets are
        // hidden.
        if (activeWidget != sprite && null != sprite)
        {
            sprite.gameObject.SetActive(false);
        }

        if (activeWidget != image && null != image)
        {
            image.gameObject.SetActive(false);
        }
    }
}
