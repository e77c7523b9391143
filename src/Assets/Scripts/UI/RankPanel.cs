/*
 * Runs the rank panel, loaded additively as the Rank scene. Start clones one RankItem per row from
 * RankTable.GetAll and lays them out. Refresh then shows the current rank and victory progress and
 * refreshes every row. Each RankRewardRedeem event repeats Refresh so that redeemed rows update.
 * Destroying the panel unloads its scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class RankPanel : UISystem
{
	public RankIcon rankIcon;
	public UILabel victories;
	public UIProgressBar progress;
	public UIScrollView rankScroll;
	public UIGrid rankGrid;
	public RankItem rankTemplate;

	private List<RankItem> mItems = new List<RankItem>();

	private void Start()
	{
		rankTemplate.gameObject.SetActive(false);
		foreach(var data in RankTable.GetAll())
		{
			var gobj = Instantiate(rankTemplate.gameObject) as GameObject;
			gobj.transform.SetParent(rankGrid.transform, false);
			gobj.SetActive(true);
			var item = gobj.GetComponent<RankItem>();
			item.Setup(data);
			mItems.Add(item);
		}
		// The grid and scroll are reset only after every row exists, so the layout includes all of
		// them.
		rankGrid.Reposition();
		rankScroll.ResetPosition();

		Refresh();
		TransitionIn();

		Events.Subscribe<short>(EventEnum.RankRewardRedeem, this.OnRankRewardRedeem);
	}

	private void OnDestroy()
	{
		SceneManager.UnloadSceneAsync("Rank");
	}

	public void OnButtonBack()
	{
		Remove();
	}

	private void OnRankRewardRedeem(short rank)
	{
		Refresh();
	}

	private void Refresh()
	{
		short rank = LocalStatistics.rank;
		int wins = LocalStatistics.sheet.mVictories;
		rankIcon.Set(rank);
		// Above the top rank there is no row, which gives a full bar and a plain win count: 45
		// wins at the last rank shows 45.
		RankTable.Data next = RankTable.Get((short)(rank + 1));
		victories.text = next != null ? wins + "/" + next.mRequirement : wins.ToString();
		progress.value = next != null ? Mathf.Clamp01((float)wins / next.mRequirement) : 1f;
		foreach(var item in mItems)
			item.Refresh();
	}

	protected override void TransitionIn()
	{
		UIHider.Hide(UIHider.Layer.BottomBar, true);
		Bokeh.SetIn();
		UIHider.HideImmediately(UIHider.Layer.SecondaryTopBar, false);
		UIHider.Show(UIHider.Layer.SecondaryTopBar, false);
	}

	protected override void TransitionOut()
	{
		UIHider.Hide(UIHider.Layer.SecondaryTopBar, false);
		UIHider.Show(UIHider.Layer.BottomBar, true);
		Bokeh.Lift();

		Destroy(gameObject, 0.3f);
	}

	public static void Show()
	{
		SceneManager.LoadScene("Rank", LoadSceneMode.Additive);
	}
}
