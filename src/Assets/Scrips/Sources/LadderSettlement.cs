/*
 * Shows the ladder result after a match in an additively loaded scene, and unloads that scene when
 * destroyed. Start reads the old and new points from GameReport, sets the badge to the old state
 * and lets LadderRankIcon.Changing animate toward the new one. Clicking the background destroys
 * the effects and removes the panel.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SceneManagement;
using Parameters;

public class LadderSettlement : UISystem
{
	public LadderRankIcon	rankIcon;
	
	public UILabel			tipsWinTwoStar;
	
	public UILabel 			tipsLoseNoStar;
	
	int						mOrginPoint;

	bool					mOrginRoundDown;
	
	int						mCurrentPoint;
	
	bool					mCurrentRoundDown;
	
	public static void Show()
	{
		SceneManager.LoadScene(scene: "LadderSettlement", mode: LoadSceneMode.Additive);
	}
	
	void Start()
	{
		InitData();

		TransitionIn();

		// The win tip shows only for a gain of exactly two points, the most InitData allows.
		tipsWinTwoStar.gameObject.SetActive(mCurrentPoint - mOrginPoint == 2);

		tipsLoseNoStar.gameObject.SetActive(mOrginPoint == mCurrentPoint && LocalLadder.Data.mWinStreak < 0);

		rankIcon.SetPoint(mOrginPoint, mOrginRoundDown, LocalLadder.Data.mGrand);
		rankIcon.Changing(mCurrentPoint, mCurrentRoundDown);
	}
	
	void OnDestroy()
	{
        SceneManager.UnloadSceneAsync("LadderSettlement");
	}
	
	void InitData(){
		mOrginPoint = GameReport.Peek().mOldLadderPoint;
		mOrginRoundDown = GameReport.Peek().mOldLadderRounddown;

		mCurrentPoint = GameReport.Peek().mNewLadderPoint;
		mCurrentRoundDown = GameReport.Peek().mNewLadderRounddown;

		// Clamps the animation's start to between two below and one above the new point. Old 10
		// and new 15 start at 13; old 20 and new 15 start at 16.
		if(mOrginPoint - mCurrentPoint < -2){
			mOrginPoint = mCurrentPoint - 2;
		}

		if(mOrginPoint - mCurrentPoint > 1){
			mOrginPoint = mCurrentPoint + 1;
		}
	}
	
	protected override void TransitionIn()
	{
		UIHider.Hide(UIHider.Layer.BottomBar, true);
		
		Bokeh.SetIn();
		
		UIHider.HideImmediately(UIHider.Layer.SecondaryContent1, false);
		UIHider.Show(UIHider.Layer.SecondaryContent1, false);

		UIHider.HideImmediately(UIHider.Layer.SecondaryContent, false);
		UIHider.Show(UIHider.Layer.SecondaryContent, false);
	}
	
	protected override void TransitionOut()
	{
		gameObject.SetActive(false);
		
		UIHider.Hide(UIHider.Layer.SecondaryContent1, false);
		UIHider.Show(UIHider.Layer.BottomBar, true);
		
		Bokeh.Lift();
		
		GameObject.Destroy(gameObject, 0.2f);
	}
	
	public void OnBackgroundClick()
	{
		rankIcon.RemoveEffect();
		
		Remove();
	}
}
