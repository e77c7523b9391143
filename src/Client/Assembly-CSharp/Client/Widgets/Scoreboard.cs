/*
 * Displays the match scoreboard: Show instantiates the prefab and sets whether rows re-sort, and
 * Start wires taps to closing, builds one row per player, lays the rows out and fades the board
 * in. Players on the controlled player's team go in the left column, and all others go in the
 * right. Every frame Refresh updates kill counts and dims dead players; when re-sorting is on, it
 * also re-sorts both columns and repositions the rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scoreboard : UISystem
{
	public GameObject entryTemplateL;
	public GameObject entryTemplateR;
	public Transform rootL;
	public Transform rootR;
	public Transform selfFrame;
	public UIEventListener listener;
	private List<Entry> mListL = new List<Entry>();
	private List<Entry> mListR = new List<Entry>();
	private const int unitHeight = 70;
	private bool mNeedReOrder;

	void Start()
	{
		listener.onPress = OnTap;

		Setup();
		Refresh();
		TransitionIn();
	}

	void Update()
	{
		Refresh();
	}

	public void Setup()
	{
		short myTeamID = Player.controlled.generalInfo.mTeam;
		foreach(Player player in Player.map.Values)
		{
			Entry entry = new Entry();
			GameObject go = null;
			if(player.generalInfo.mTeam == myTeamID)
			{
				go = Object.Instantiate(entryTemplateL) as GameObject;
				go.transform.SetParent(rootL, false);
				mListL.Add(entry);
			}
			else
			{
				go = Object.Instantiate(entryTemplateR) as GameObject;
				go.transform.SetParent(rootR, false);
				mListR.Add(entry);
			}

			// Row template children are read by index: tag sprite, player name, vehicle name, kill
			// count, mastery icon; the local names Team and Name actually hold the player name and
			// the vehicle name.
			UISprite Tag = go.transform.GetChild(0).GetComponent<UISprite>();
			UILabel Team = go.transform.GetChild(1).GetComponent<UILabel>();
			UILabel Name = go.transform.GetChild(2).GetComponent<UILabel>();
			UILabel Kill = go.transform.GetChild(3).GetComponent<UILabel>();
			UISprite mastery = go.transform.GetChild(4).GetComponent<UISprite>();

			Tag.spriteName = GameUtility.GetBlueVipSprite(player.generalInfo.mBlueVip);
			if (player.generalInfo.mBlueVip.IsVipValid())
			{
				Tag.MakePixelPerfect();
			}
			else
			{
				// Zero width hides the tag for players without a valid VIP status.
				Tag.width = 0;
			}
			Team.text = player.playerName;
			if(player.isLocalPlayer)
			{
				Team.color = Color.green;
			}
			if(player.hasSubstance)
			{
				TankTable.Data vehicle = TankTable.Get(player.currentLoadout.mVehicleKind);
				if(vehicle != null)
				{
					Name.text = Localization2.Get(vehicle.mNameKey);
				}

				MasteryTable.Data data = MasteryTable.GetByVehicleidAndPoint(player.currentLoadout.mVehicleKind, 
					player.currentLoadout.mMastery);

				if(data == null)
				{
					mastery.spriteName = "masteryIcon1";
				}
				else
				{
					// Icon index is the mastery kind modulo 100, e.g. kind 203 gives masteryIcon3;
					// with no mastery row, masteryIcon1 is used.
					mastery.spriteName = "masteryIcon" + (data.mKind % 100);
				}
			}

			Kill.text = player.kills.ToString();

			entry.mRoot = go.GetComponent<UIWidget>();
			entry.mKills = Kill;
			entry.mMastery = mastery;
			entry.mPlayer = player;
		}
		
		// Initial order follows Player.map's enumeration, not the sort.
		ApplyOrder();
	}

	public void Refresh()
	{
		foreach(Entry entry in mListL)
		{
			RefreshEntry(entry);
		}
		foreach(Entry entry in mListR)
		{
			RefreshEntry(entry);
		}
		if(mNeedReOrder)
		{
			// Sorting runs every frame while the flag stays set.
			mListL.Sort(Comparer);
			mListR.Sort(Comparer);
			ApplyOrder();
		}
	}

	private void RefreshEntry(Entry entry)
	{
		entry.mKills.text = entry.mPlayer.kills.ToString();
		{
			float alpha = entry.mPlayer.alive ? 1.0F : 0.5F;
			entry.mMastery.MakePixelPerfect();
			entry.mRoot.alpha = alpha;
		}
	}

	private void ApplyOrder()
	{
		int index = 0;
		foreach(Entry entry in mListL)
		{
			// Rows stack downward 70 units apart; the self frame tracks only the left column,
			// which is where the local player's team is placed.
			entry.mRoot.transform.localPosition = new Vector3(0, -Scoreboard.unitHeight * index, 0);
			if(entry.mPlayer.isLocalPlayer)
			{
				selfFrame.localPosition = entry.mRoot.transform.localPosition;
			}
			index++;
		}
		index = 0;
		foreach(Entry entry in mListR)
		{
			entry.mRoot.transform.localPosition = new Vector3(0, -Scoreboard.unitHeight * index, 0);
			index++;
		}
	}

	public void OnTap(GameObject go, bool status)
	{
		// status is not checked, so both pressing and releasing call Remove.
		Remove();
	}

	public void SetNeedReorder(bool set)
	{
		mNeedReOrder = set;
	}

	public int Comparer(Entry entryL, Entry entryR)
	{
		// Alive players sort first, then by ascending player ID: alive 7, dead 3, alive 5 becomes
		// 5, 7, 3.
		if(entryL.mPlayer.alive == entryR.mPlayer.alive)
		{
			return entryL.mPlayer.playerID - entryR.mPlayer.playerID;
		}
		else if(entryL.mPlayer.alive)
		{
			return -1;
		}
		else
		{
			return 1;
		}
	}

	protected override void TransitionIn()
	{
		gameObject.SetActive(true);
		UIAnimation.FadeInIfNecessary(gameObject, 0.3F, 1);
	}

	protected override void TransitionOut()
	{
		Destroy(gameObject);
	}

	public static Scoreboard Show(bool needReorder = false)
	{
		GameObject go = Object.Instantiate(Resources.Load("Templates/Game/Scoreboard")) as GameObject;
		Scoreboard component = go.GetComponent<Scoreboard>();
		component.SetNeedReorder(needReorder);
		return component;
	}

	public class Entry
	{
		public Player mPlayer;
		public UILabel mKills;
		public UISprite mMastery;
		public UIWidget mRoot;
	}
}
