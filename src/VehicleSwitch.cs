/*
 * Vehicle selection screen for the local player. Awake fills class-grouped slots from the
 * deployable tank table, sets up teammate rows and title labels, then hides the screen; GameLoaded
 * and Death events show it, and GameEntrance or the controlled player switching during play hides
 * it. Clicking a slot previews that tank and sends a Select message, while confirming sends a
 * Switch message. Teammate rows are matched to players by counting same-team players in Player.map
 * order, the same walk SetupTeammates uses to fill them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class VehicleSwitch : MonoBehaviour {
	const float autoSwitchCushion = 0.5f;

	public Transform skullRoot;
	public Transform highlight;
	public GameObject skullTemplate;

	public Transform classRoot0;
	public Transform classRoot1;
	public Transform classRoot2;
	public Transform classRoot3;

	public TankShowcasing selectedTankImage;
	public UILabel selectedTankName;
	public UISprite selectedTankClass;

	public UIGrid teammateGrid;

	public UILabel leftRespawn;
	public UILabel titile;
	public UILabel map;
	public UILabel mode;

	public UIButton2 buttonConfirm;


	/// <summary>
	/// Index into mItems of the highlighted slot; Show sets it to -1 while it searches.
	/// </summary>
	int mSelectedIndex = 0;

	List<LoadoutVehicleItem> mItems = new List<LoadoutVehicleItem>();
	/// <summary>
	/// Indexed by the same position as mItems, one skull per slot.
	/// </summary>
	GameObject[] mSkulls = new GameObject[18];

	void Awake() {
		Events.Subscribe(EventEnum.GameLoaded, OnGameLoaded);
		Events.Subscribe(EventEnum.GameEntrance, OnGameEntrance);
		Events.Subscribe<Player>(EventEnum.Death, OnDeath);
		Events.Subscribe<Player, short, short>(EventEnum.SwitchVehicle, OnSwitchVehicle);
		Events.Subscribe<short, short, short>(EventEnum.SelectVehicle, OnSelectVehicle);

		// One list per vehicle class 0 to 3, filled from the four class roots.
		List<LoadoutVehicleItem>[] classes = new List<LoadoutVehicleItem>[4] { new List<LoadoutVehicleItem>(), new List<LoadoutVehicleItem>(), new List<LoadoutVehicleItem>(), new List<LoadoutVehicleItem>()};

		GameUtility.CollectComponents(classRoot0, classes[0]);
		GameUtility.CollectComponents(classRoot1, classes[1]);
		GameUtility.CollectComponents(classRoot2, classes[2]);
		GameUtility.CollectComponents(classRoot3, classes[3]);
		
		int[] count = new int[4];

		foreach(TankTable.Data data in TankTable.deployables) {
			// Each deployable takes the next unused slot of its class, so the third tank of class
			// 2 goes to classes[2][2].
			int @class = (int)data.mClass;

			LoadoutVehicleItem item = classes[@class][count[@class]];

			short tankKind = data.mKind;
			// Exterior stays 0 unless the inventory holds this vehicle with a known exterior.
			short exteriorKind = 0;

			Instance.Vehicle instance = LocalInventory.GetVehicleByKind(tankKind);
			if(instance != null) {
				Instance.Exterior ext = LocalInventory.Get<Instance.Exterior>(instance.mExterior);
				if(ext != null) {
					exteriorKind = ext.mKind;
				}
			}

			item.Setup(tankKind, exteriorKind);
			item.Refresh();

			count[@class]++;
		}

		// Flattened in class order; mItems, mSkulls and mSelectedIndex all use this index.
		mItems.AddRange(classes[0]);
		mItems.AddRange(classes[1]);
		mItems.AddRange(classes[2]);
		mItems.AddRange(classes[3]);

		selectedTankImage.Setup();

		SetupTeammates();
		
		skullTemplate.SetActive(false);
		// Stays hidden until a GameLoaded or Death event calls Show.
		gameObject.SetActive(false);

		if(Matchup.mode == GameMode.Standard) {
			titile.text = Localization2.GetBoldAndItalic("loadout_title_0");
			mode.text = Localization2.GetBoldAndItalic("loadout_mode_0");
		} else if(Matchup.mode == GameMode.Competitive) {
			titile.text = Localization2.GetBoldAndItalic("loadout_title_1");
			mode.text = Localization2.GetBoldAndItalic("loadout_mode_1");
		}

		map.text = Localization2.GetBoldAndItalic("map_name_" + Matchup.map.ToString());
	}

	void Update() {
	}

	void OnGameLoaded() {
		// During play the screen opens only if the controlled player is dead; in any other state
		// it always opens.
		if(GameFlow.serverState == GameFlow.ServerState.Playing) {
			if(!Player.controlled.alive) {
				Show();
			}
		} else {
			Show();
		}
	}

	void OnGameEntrance() {
		Hide();
	}

	void OnDeath(Player player) {
		if(player.isLocalPlayer && player.HasVehicleAvailable()) {
			Show();
		}
	}

	void OnSelectVehicle( short playerID, short tankKind, short exteriorKind ) {
		int i = 0;

		List<Transform> teammates = teammateGrid.GetChildList();

		// i counts only teammates, in Player.map order, matching the row order set by
		// SetupTeammates.
		foreach(Player each in Player.map.Values) {
			if(each.generalInfo.mTeam != Player.controlled.generalInfo.mTeam) 
				continue;

			if(each.playerID == playerID) {
				LoadoutVehicleItem item = teammates[i].GetComponent<LoadoutVehicleItem>();

				item.Setup(tankKind, exteriorKind);
			}

			i++;
		}
	}

	void OnSwitchVehicle( Player player, short tankKind, short exteriorKind ) {
		// Switch events are ignored while the screen is hidden.
		if(gameObject.activeSelf) { 
			// The controlled player switching during play closes the screen; a teammate's switch
			// updates their row and marks it confirmed.
			if(GameFlow.serverState == GameFlow.ServerState.Playing && player == Player.controlled) {
				Hide();
			} else if(player.generalInfo.mTeam == Player.controlled.generalInfo.mTeam) {
				int i = 0;

				List<Transform> teammates = teammateGrid.GetChildList();

				foreach(Player each in Player.map.Values) {
					if(each.generalInfo.mTeam != Player.controlled.generalInfo.mTeam) 
						continue;

					if(each.playerID == player.playerID) {
						LoadoutVehicleItem item = teammates[i].GetComponent<LoadoutVehicleItem>();

						item.Setup(tankKind, exteriorKind);
						item.SetComfirm(true);
					}

					i++;
				}
			}
		}
	}

	void Show () {
		Player player = Player.controlled;

		// The loop picks the first slot that is both available and in the player's team vehicle
		// list.
		mSelectedIndex = -1;

		int i = 0;

		foreach(LoadoutVehicleItem item in mItems) {
			bool isBelongToTeam = false;

			// A slot belongs to the team when its kind appears in generalInfo.mVehicle.
			foreach(var each in player.generalInfo.mVehicle) {
				if(each== item.kind) {
					isBelongToTeam = true;
					break;
				}
			}

			bool available = player.VehicleAvailable(item.kind);

			if(!available) {
				// An unavailable team vehicle gets a skull once per slot, kept across later shows;
				// its slot's world position is converted into skullRoot local space.
				if(isBelongToTeam && mSkulls[i] == null) {
					mSkulls[i] = GameObject.Instantiate(skullTemplate) as GameObject;
					mSkulls[i].SetActive(true);
					mSkulls[i].transform.SetParent(skullRoot, false);
					mSkulls[i].transform.localPosition = skullRoot.InverseTransformPoint(item.transform.position);
				}
			}

			if(mSelectedIndex < 0) {
				if(available) {
					if(isBelongToTeam) {
						mSelectedIndex = i;
						highlight.SetParent(item.transform, false);
					}
				}
			}

			item.Refresh();
			item.GetComponent<UIButton2>().isEnabled = available && isBelongToTeam;
			EventDelegate.Add(item.GetComponent<UIButton2>().onClick, OnButtonSelect);
			// Vehicles outside the team list are drawn half-transparent grey.
			item.GetComponent<UIWidget>().color = isBelongToTeam ? Color.white : new Color(0.5f, 0.5f, 0.5f, 0.5f);

			i++;
		}

		SelectTank(mItems[mSelectedIndex].kind, mItems[mSelectedIndex].exteriorKind);

		SoundEffect.Play(SfxLibrary.Get("deploy"));

		gameObject.SetActive(true);

		RefreshTeammates();

		// Respawns left are the per-game limit minus those already used.
		leftRespawn.text = (Defines.RespawnPerGame - Player.controlled.numRespawns).ToString();

		// Camera control is off while the screen is open; Hide turns it back on.
		CameraController.main.enabled = false;

		buttonConfirm.isEnabled = true;
	}

	void SetupTeammates() {
		List<Transform> teammates = teammateGrid.GetChildList();

		int j = 0;

		foreach(Player each in Player.map.Values) {
			if(each.generalInfo.mTeam != Player.controlled.generalInfo.mTeam) 
				continue;

			LoadoutVehicleItem item = teammates[j].GetComponent<LoadoutVehicleItem>();
			item.gameObject.SetActive(true);
			item.SetPlayer(each);
			item.SetComfirm(false);

			j++;
		}

		for(; j < teammates.Count; j++) {
			teammates[j].gameObject.SetActive(false);
		}

		teammateGrid.Reposition();
	}

	void RefreshTeammates() {
		List<Transform> teammates = teammateGrid.GetChildList();

		int j = 0;

		foreach(Player each in Player.map.Values) {
			if(each.generalInfo.mTeam != Player.controlled.generalInfo.mTeam) 
				continue;

			LoadoutVehicleItem item = teammates[j].GetComponent<LoadoutVehicleItem>();
			if(each.isLocalPlayer) {
				// The local player's row is set to kind 0; other teammates show their current
				// vehicle and exterior.
				item.Setup(0, 0);
			} else {
				item.Setup(each.currentVehicleKind, each.currentExteriorKind);
			}

			j++;
		}
	}

	void Hide () {
		gameObject.SetActive(false);

		CameraController.main.enabled = true;
	}

	public void OnButtonSelect() {
		// After confirming disables the button, clicks are ignored until Show enables it again.
		if(!buttonConfirm.isEnabled)
			return;

		for(int i = 0; i < mItems.Count; i++) {
			// The clicked slot is found by comparing each slot's button with UIButton2.current.
			if(mItems[i].GetComponent<UIButton2>() == UIButton2.current) {
				mSelectedIndex = i;
				highlight.SetParent(mItems[mSelectedIndex].transform, false);

				SelectTank(mItems[mSelectedIndex].kind, mItems[mSelectedIndex].exteriorKind);

				NetPacket request = NetPacket.Create(UserMessage.Select);

				// Only the tank kind is sent, not the exterior.
				request.Push(mItems[mSelectedIndex].kind);

				Servers.Forward.Send(request);

				break;
			}
		}
	}

	void SelectTank( short kind, short exteriorKind) {
		TankTable.Data tankData = TankTable.Get(kind);
		
		ExteriorTable.Data extData = ExteriorTable.Get(exteriorKind);

		// The exterior's appearance wins when the exterior table has an entry; otherwise the
		// tank's own appearance is shown.
		if(extData != null) {
			selectedTankImage.Refresh(extData.mAppearanceKind, false);
		} else {
			selectedTankImage.Refresh(tankData.mAppearanceKind, false);
		}

		// Class 2 gives the sprite name "class_2".
		selectedTankClass.spriteName = string.Format("class_{0}", ((int)tankData.mClass).ToString());
		selectedTankName.text = Localization2.GetBoldAndItalic(tankData.mNameKey);
	}


	void CheckGuide() {
		// At one guide step a fixed vehicle kind is selected.
		if(LocalGuide.Instance.CurGuide == 203) {
			SelectGuideVehicle(104);
		}
	}

	void SelectGuideVehicle(short tankKind) {
		NetPacket request = NetPacket.Create(UserMessage.Switch);

		// The switch request carries the kind selected before this call; the scan below then moves
		// the highlight to a slot among the first 18 whose kind matches.
		request.Push(mItems[mSelectedIndex].kind);

		Servers.Forward.Send(request);

		for(int i = 0; i < 18; i++) {
			if(mItems[i].kind == tankKind) {
				mSelectedIndex = i;
				highlight.SetParent(mItems[mSelectedIndex].transform, false);
			}
		}
	}

	public void OnButtonConfirm() {
		// A dead player during play sends the switch and closes the screen; otherwise the switch
		// is sent and confirm is disabled, leaving the screen open.
		if(GameFlow.serverState == GameFlow.ServerState.Playing && !Player.controlled.alive) {
			NetPacket request = NetPacket.Create(UserMessage.Switch);

			request.Push(mItems[mSelectedIndex].kind);

			Servers.Forward.Send(request);

			Hide();
		} else {
			NetPacket request = NetPacket.Create(UserMessage.Switch);

			request.Push(mItems[mSelectedIndex].kind);

			Servers.Forward.Send(request);

			buttonConfirm.isEnabled = false;
		}
	}


	public static void Add() {
		// Loads the VehicleSwitch scene on top of the scenes already loaded.
		SceneManager.LoadScene("VehicleSwitch", LoadSceneMode.Additive);
	}
}
