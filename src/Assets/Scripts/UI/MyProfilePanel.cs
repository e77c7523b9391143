/*
 * Runs the player's own profile panel, which Show loads additively as the MyProfile scene after
 * storing the tab to open. Start fills the statistics page and the owned vehicle list, opens the
 * stored tab and subscribes to upgrade and mastery events; each of these events rebuilds both
 * parts. The tab is static, so the next opening returns to the last tab chosen. TransitionOut
 * destroys the object after 0.3 seconds, and OnDestroy then unloads the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class MyProfilePanel : UISystem
{
	public enum Tab
	{
		Statistics,
		Vehicle,
	}
	private static Tab mTab = Tab.Statistics;

	public UITab tabPanel;
	public GameObject statisticsPage;
	public GameObject vehiclePage;
	public RankIcon rankIcon;
	public UILabel victories;
	public UIProgressBar rankProgress;
	public UILabel highestRating;
	public UserInfoPanel.ModeStats deathmatch;
	public UserInfoPanel.ModeStats competitive;
	public UILabel vehicleCount;
	public UIScrollView vehicleScroll;
	public UIGrid vehicleGrid;
	public MyProfileVehicleItem vehicleTemplate;

	private List<MyProfileVehicleItem> mVehicles = new List<MyProfileVehicleItem>();

	private void Start()
	{
		// The template stays hidden and is only cloned, once per vehicle row.
		vehicleTemplate.gameObject.SetActive(false);

		RefreshStatistics();
		BuildVehicles();

		tabPanel.SetTab((int)mTab);
		// Shows the page that matches the stored tab.
		OnChangeTab((int)mTab);

		TransitionIn();

		Events.Subscribe<Instance.Vehicle>(EventEnum.TankUpgrade, this.OnVehicleChange);
		Events.Subscribe<Instance.Vehicle>(EventEnum.VehicleMasteryUpdate, this.OnVehicleChange);
	}

	private void OnDestroy()
	{
		SceneManager.UnloadSceneAsync("MyProfile");
	}

	public void OnChangeTab(int index)
	{
		mTab = (Tab)index;
		statisticsPage.SetActive(mTab == Tab.Statistics);
		vehiclePage.SetActive(mTab == Tab.Vehicle);
	}

	public void OnButtonBack()
	{
		Remove();
	}

	private void OnVehicleChange(Instance.Vehicle vehicle)
	{
		RefreshStatistics();
		BuildVehicles();
	}

	private void RefreshStatistics()
	{
		short rank = LocalStatistics.rank;
		int wins = LocalStatistics.sheet.mVictories;
		rankIcon.Set(rank);
		// Progress is measured against the next rank's victory requirement. At the top rank there
		// is no next row, so only the wins show and the bar is full. With 12 wins and a
		// requirement of 20, the label reads 12/20 and the bar 0.6.
		RankTable.Data next = RankTable.Get((short)(rank + 1));
		victories.text = next != null ? wins + "/" + next.mRequirement : wins.ToString();
		rankProgress.value = next != null ? Mathf.Clamp01((float)wins / next.mRequirement) : 1f;
		highestRating.text = GameUtility.Bold(LocalStatistics.highestRating.ToString("N0"));
		deathmatch.Set(LocalStatistics.GetMode(GameMode.Deathmatch));
		competitive.Set(LocalStatistics.GetMode(GameMode.Competitive));
	}

	private void BuildVehicles()
	{
		// Old rows are destroyed immediately, not at frame end, so Reposition below lays out only
		// the new rows.
		foreach(var item in mVehicles)
			DestroyImmediate(item.gameObject);
		mVehicles.Clear();

		var all = LocalInventory.GetListOf<Instance.Vehicle>();
		var owned = all.FindAll(v => v.mOwned);
		// Highest score first, because b is compared with a.
		owned.Sort((a, b) => VehicleUtils.ScoreOf(b).CompareTo(VehicleUtils.ScoreOf(a)));
		foreach(var vehicle in owned)
		{
			var gobj = Instantiate(vehicleTemplate.gameObject) as GameObject;
			gobj.transform.SetParent(vehicleGrid.transform, false);
			gobj.SetActive(true);
			var item = gobj.GetComponent<MyProfileVehicleItem>();
			item.Setup(vehicle);
			mVehicles.Add(item);
		}
		// Owned count over the inventory's vehicle count, for example 7/30.
		vehicleCount.text = owned.Count + "/" + all.Count;
		vehicleGrid.Reposition();
		vehicleScroll.ResetPosition();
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

	public static void Show(Tab tab)
	{
		mTab = tab;
		SceneManager.LoadScene("MyProfile", LoadSceneMode.Additive);
	}
}
