/*
 * Shows the season-end ladder result in its own scene, which Show loads additively. On Start it
 * runs the panel transition, asks the server to redeem the season bonus and fills the labels and
 * rank icon from LocalLadder data. Both buttons call Remove, and the mail button opens MailPanel
 * first. TransitionOut restores the bars and destroys the object after 0.2 seconds.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SceneManagement;
using Parameters;

public class LadderSeasonBonusPanel : UISystem
{
	public LadderRankIcon finalRankIcon;
	public UILabel finalMilitaryRank;
	public UILabel finalLadderRank;

	int currentPage;

	public static void Show()
	{
		SceneManager.LoadScene(scene: "LadderSeasonBonus", mode: LoadSceneMode.Additive);
	}

	void Start()
	{
		TransitionIn();

		ServerUtils.RedeemLadderSeasonBonus();

		Refresh();
	}

	void Refresh()
	{
		LadderTable.Data finalMilitaryLevel = LadderTable.Get(LocalLadder.Data.mFinalMaxLevel);

		finalMilitaryRank.text = string.Format(Localization2.GetBold("ladder_season_rank_bonus_tips_1"), Localization2.Get("ladder_" + LocalLadder.Data.mFinalMaxLevel));

		int finalRank = LocalLadder.Data.mFinalRank;
		string strRank = "";
		// A positive final rank is formatted into the range text; zero or less shows the unranked
		// text instead.
		if (finalRank > 0){
			strRank = string.Format(Localization2.Get("ladder_rank_range_1"), finalRank);
		}else{
			strRank = Localization2.Get("ladder_rank_range_3");
		}
		finalLadderRank.text = string.Format(Localization2.GetBold("ladder_season_rank_bonus_tips"), strRank);

		// SetLevel draws the badge without stars.
		finalRankIcon.SetLevel(LocalLadder.Data.mFinalMaxLevel);
	}

	public void OnButtonOKClick()
	{
		Remove();
	}

	public void OnButtonMailClick()
	{
		MailPanel.Show();

		Remove();
	}

	protected override void TransitionIn()
	{
		UIHider.Show(UIHider.Layer.SecondaryTopBar, true);
		UIHider.Hide(UIHider.Layer.BottomBar, true);

		Bokeh.SetIn();
		
		UIHider.HideImmediately(UIHider.Layer.SecondaryContent1, false);
		UIHider.Show(UIHider.Layer.SecondaryContent1, false);
	}
	
	protected override void TransitionOut()
	{
		gameObject.SetActive(false);
		
		UIHider.Hide(UIHider.Layer.SecondaryContent1, false);
		UIHider.Show(UIHider.Layer.BottomBar, true);
		UIHider.Show(UIHider.Layer.SecondaryTopBar, true);
		
		Bokeh.Lift();
		
		GameObject.Destroy(gameObject, 0.2f);
	}
}
