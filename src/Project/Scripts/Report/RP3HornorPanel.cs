/*
 * Switches the report's honor view between a personal container and a team-member container,
 * flying in whichever one is shown. It also supplies two static helpers that the other report
 * views call. One helper maps a medal category to a sprite name. The other pairs every team member
 * with one chosen statistic and sorts them from highest to lowest; RP3Personal uses that list to
 * award medals and RP3TeamMember uses it to show each statistic's leader. The team list is read
 * from ReportPanel3.instance, so that singleton must be set before either helper runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class RP3HornorPanel : MonoBehaviour {
	//Constant
	public enum MedalCategories
	{
		None,
		Gold,
		Silver,
		Bronze,
	}
	
	/// <summary>
	/// RP3Personal fills its eight value labels by literal index in this same order, except that
	/// slot 4 there shows the hit-to-shot percentage rather than the raw shot count.
	/// </summary>
	public enum AttributeType
	{
		Eliminations = 0,
		Kills,
		Output,
		Hits,
		Shots,
		Taken,
		Alive,
		UltimateKills,
	}

	/// <summary>
	/// Pairs a player with the one statistic being ranked, so a single sort can serve every
	/// attribute.
	/// </summary>
	public class AttrPlayer
	{
		public GameReport.Spreadsheet.Player mPlayer;
		public int mCurrentAttribute;
	}
		
	//Controls
	public RP3Personal pPersonalContainer;
	public RP3TeamMember pTeamMemberContainer;

	// Use this for initialization
	void Start () {
		// The personal view is the one shown first each time the panel starts.
		ShowPersonalContainer();
	}
	
	private void ShowPersonalContainer()
	{
		pPersonalContainer.gameObject.SetActive(true);
		pTeamMemberContainer.gameObject.SetActive(false);
		
		ContainerTransitionAnimation(pPersonalContainer.gameObject);
	}
	
	private void ShowTeamMemberContainer()
	{
		pPersonalContainer.gameObject.SetActive(false);
		pTeamMemberContainer.gameObject.SetActive(true);
		
		ContainerTransitionAnimation(pTeamMemberContainer.gameObject);
	}
	
	private void ContainerTransitionAnimation(GameObject obj)
	{
		// Hands UIAnimation.FlyIn the container just activated, Vector3.zero and a 300-unit
		// horizontal offset, so both switch directions use the same motion.
		Vector3 flyInOffset = new Vector3(300, 0, 0);
		UIAnimation.FlyIn(obj, Vector3.zero, flyInOffset);
	}
	
	/// <summary>
	/// Each container's own switch button shows the other container; deactivating the personal one
	/// also triggers its OnDisable.
	/// </summary>
	public void OnPersonalContainerSwitchBtnClicked()
	{
		ShowTeamMemberContainer();
	}
	
	public void OnTeamMemberContainerSwitchBtnClicked()
	{
		ShowPersonalContainer();
	}
	
	//Static methods
	public static string GetSpriteNameByMedalCategorie(MedalCategories medalType)
	{
		// Each of the four declared categories maps to exactly one sprite; the empty default comes
		// back only for a value outside them.
		string mSpriteName = string.Empty;
		if(medalType == MedalCategories.None)
		{
			mSpriteName = "report3_nonemedal";
		}
		if(medalType == MedalCategories.Gold)
		{
			mSpriteName = "report3_goldmedal";
		}
		if(medalType == MedalCategories.Silver)
		{
			mSpriteName = "report3_silvermedal"; 
		}
		if(medalType == MedalCategories.Bronze)
		{
			mSpriteName = "report3_bronzemedal";
		}
		
		return mSpriteName;
	}
	
	/// <summary>
	/// Builds a fresh list on every call from ReportPanel3.instance.TeamMembers. Each case copies
	/// one player field into mCurrentAttribute, and an attribute outside the switch yields an empty
	/// list.
	/// </summary>
	public static List<AttrPlayer> SortTeamMembersByAttribute(AttributeType type)
	{
		List<AttrPlayer> apList = new List<AttrPlayer>();
		List<GameReport.Spreadsheet.Player> players = ReportPanel3.instance.TeamMembers;
		switch(type)
		{
			case AttributeType.Eliminations:
			{
				foreach(GameReport.Spreadsheet.Player player in players)
				{
					AttrPlayer ap = new AttrPlayer();
					ap.mPlayer = player;
					ap.mCurrentAttribute = player.mEliminations;
					apList.Add(ap);
				}
				break;
			}
			case AttributeType.Kills:
			{
				foreach(GameReport.Spreadsheet.Player player in players)
				{
					AttrPlayer ap = new AttrPlayer();
					ap.mPlayer = player;
					ap.mCurrentAttribute = player.mKills;
					apList.Add(ap);
				}
				break;
			}
			case AttributeType.Output:
			{
				foreach(GameReport.Spreadsheet.Player player in players)
				{
					AttrPlayer ap = new AttrPlayer();
					ap.mPlayer = player;
					ap.mCurrentAttribute = player.mOutput;
					apList.Add(ap);
				}
				break;
			}
			case AttributeType.Hits:
			{
				foreach(GameReport.Spreadsheet.Player player in players)
				{
					AttrPlayer ap = new AttrPlayer();
					ap.mPlayer = player;
					ap.mCurrentAttribute = player.mHits;
					apList.Add(ap);
				}
				break;
			}
			case AttributeType.Shots:
			{
				foreach(GameReport.Spreadsheet.Player player in players)
				{
					AttrPlayer ap = new AttrPlayer();
					ap.mPlayer = player;
					ap.mCurrentAttribute = player.mShots;
					apList.Add(ap);
				}
				break;
			}
			case AttributeType.Taken:
			{
				foreach(GameReport.Spreadsheet.Player player in players)
				{
					AttrPlayer ap = new AttrPlayer();
					ap.mPlayer = player;
					ap.mCurrentAttribute = player.mTaken;
					apList.Add(ap);
				}
				break;
			}
			case AttributeType.Alive:
			{
				foreach(GameReport.Spreadsheet.Player player in players)
				{
					AttrPlayer ap = new AttrPlayer();
					ap.mPlayer = player;
					ap.mCurrentAttribute = player.mAlive;
					apList.Add(ap);
				}
				break;
			}
			case AttributeType.UltimateKills:
			{
				foreach(GameReport.Spreadsheet.Player player in players)
				{
					AttrPlayer ap = new AttrPlayer();
					ap.mPlayer = player;
					ap.mCurrentAttribute = player.mUltimateKills;
					apList.Add(ap);
				}
				break;
			}
		}
		
		// Descending order: b minus a is positive when b is larger, so b goes first. For example,
		// values 3, 8, 5 come out as 8, 5, 3. List.Sort is not stable, so players with equal
		// values may appear in either order.
		apList.Sort((AttrPlayer a, AttrPlayer b) => {
			return b.mCurrentAttribute - a.mCurrentAttribute;
		});
		
		return apList;
	}
}
