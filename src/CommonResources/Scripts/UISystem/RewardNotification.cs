/*
 * Reward popup made from a Resources template by Show; the caller then passes rewards to
 * SetupItems, which clones the item template under the grid once for each reward and repositions
 * the grid. Start plays a level-up effect that OnDestroy destroys; tapping the screen removes the
 * popup, and TransitionOut destroys it after 0.1 seconds.
 */
using UnityEngine;

public class RewardNotification : UISystem
{
    public UILabel title;
    public UILabel subtitle;
    public UIGrid rewardGrid;
    public GameObject rewardItemTemplate;

	private UnityEngine.Object mEffect;

    void Start()
    {
        TransitionIn();
		mEffect = UIEffect.Play("techtree_level_up");
    }

	void OnDestroy()
	{
		Destroy(mEffect);
	}

    public void OnScreenTap()
    {
        Remove();
    }

    public void SetupItems(params DataStructure.Reward[] rewards)
    {
        foreach (var reward in rewards)
        {
            GameObject rewardItem = GameObject.Instantiate(rewardItemTemplate) as GameObject;
            // Passing false keeps the template's local layout under the grid instead of keeping
            // its world position.
            rewardItem.transform.SetParent(rewardGrid.transform, false);
            RewardItem script = rewardItem.GetComponent<RewardItem>();
            script.SetMailReward(reward);
        }
        rewardGrid.Reposition();
    }

    protected override void TransitionIn()
    {
    }

    protected override void TransitionOut()
    {
        Destroy(gameObject, 0.1f);
    }

    public static RewardNotification Show()
    {
        GameObject rewardObject=GameObject.Instantiate(Resources.Load("Templates/Common/UI/RewardNotification") as GameObject) as GameObject;
        return rewardObject.GetComponent<RewardNotification>();
    }
}
