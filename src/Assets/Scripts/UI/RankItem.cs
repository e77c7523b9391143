/*
 * Shows one rank row in the rank panel and sends its reward redeem request.
 */
using UnityEngine;

public class RankItem : MonoBehaviour
{
	public RankIcon rankIcon;
	public UILabel requirement;
	public GameObject current;
	public GameObject redeemed;
	public UIButton2 redeem;

	private RankTable.Data mData;

	public void Setup(RankTable.Data data)
	{
		mData = data;
		rankIcon.Set(data.mRank);
		requirement.text = data.mRequirement.ToString();
		Refresh();
	}

	public void Refresh()
	{
		short rank = LocalStatistics.rank;
		bool done = LocalRewards.RankRedeemed(mData.mRank);
		current.SetActive(mData.mRank == rank);
		redeemed.SetActive(done);
		// Rank 0 never gets a redeem button. The button can be pressed only once the player has
		// reached that rank.
		redeem.gameObject.SetActive(mData.mRank > 0 && !done);
		redeem.isEnabled = mData.mRank <= rank;
	}

	public void OnButtonRedeem()
	{
		// Disabled at once, against repeated clicks, until the next Refresh.
		redeem.isEnabled = false;
		ServerUtils.RankRewardRedeem(mData.mRank);
	}
}
