/*
 * Opens garage, barracks and chest screens through TestHost console commands against a Default
 * server state that each test may edit first. It then checks panel labels, the local inventory,
 * and the server's state and message log. Open logs in and runs one call between waits, Live finds
 * the first matching scene object, and Sent counts logged messages by name. Tank kinds, staff ids
 * and counts are the seeded ones listed above.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Vehicle = Instance.Vehicle;

// Garage, staff, chests. State: tanks 8 (staff 10, exterior 108, mastery 150), 11, 15 (locked: 800 diamonds or 80 tickets; 2 trial cards);
// staff 10 (kind 1 lv2), 11 (kind 2), 12 14 (kind 1), 13 (kind 3); 2 supply crates.
public class GarageTests
{
	static TestHost Open(string call, Action<GameServer.State> state = null)
	{
		TestHost t = new TestHost("Default", state);
		t.LoginAs("Tester");
		// The waits let the login and then the opened screen settle before the test reads them.
		t.Host.Wait(1);
		if (call != null) t.Run("call " + call);
		t.Host.Wait(2);
		return t;
	}

	/// <summary>
	/// First throws when nothing matches, so a missing panel or item fails the test right here.
	/// </summary>
	static T Live<T>(Func<T, bool> f = null) where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().First(f ?? (x => true)); }
	static TankPanel Tanks { get { return TankPanel.instance; } }
	static Vehicle Tank(short kind) { return LocalInventory.GetVehicleByKind(kind); }
	static TankItem2 Item(short kind) { return Live<TankItem2>(x => x.instance.mKind == kind); }
	/// <summary>
	/// Counts under the server's lock, as the other server reads do, and a message never sent
	/// counts 0.
	/// </summary>
	static int Sent(TestHost t, UserMessage m) { lock (t.Host.Server.Lock) return t.Host.Server.Log.Count(x => x == m.ToString()); }
	/// <summary>
	/// Accepts the notice that trials and unlocks raise, with waits on both sides.
	/// </summary>
	static void Confirm(TestHost t) { t.Host.Wait(1); t.Run("call Notification.OnButtonOK"); t.Host.Wait(2); }

	[Fact]
	public void BrowseGarageListsFiltersAndInspectsTanks()
	{
		// vehicles[1] is tank 11, made locked, and vehicles[2] is tank 15, given an hour of trial.
		using (TestHost t = Open("LobbyFlow.OnButtonTank", s => { s.vehicles[1].owned = false; s.vehicles[2].expire = 3600; }))
		{
			Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<TankItem2>().Length);
			Assert.Equal(Color.black, Item(11).texture.color); // locked
			Assert.True(Item(15).trialFlag.gameObject.activeSelf); // on trial for an hour
			Tanks.tankTabs[(int)FilterOrder.Heavy].OnItemClick();
			// The heavy filter leaves only tank 15, and tab 0 below shows all three again.
			Assert.Equal(new short[] { 15 }, UnityEngine.Object.FindObjectsOfType<TankItem2>().Select(x => x.instance.mKind));
			Tanks.tankTabs[0].OnItemClick();
			Item(11).OnClicked();
			Assert.Equal("[b]T-34[/b]", Tanks.tankName.text);
			// The radar graph must match the utility's own calculation for the same tank.
			Assert.Equal(GameUtility.CalcTankDimensionValus(Tank(11), false, true), Tanks.RadarGraph.Values);
			Assert.Equal("1,530", Tanks.tankShow.AttBars[2].value.text); // 1500, raised by the researched skill tree
			Assert.Equal("[b]Engine slot[/b]", Tanks.staffs[1].slotName.text);
			Assert.NotEmpty(Tanks.skills);
		}
	}

	[Fact]
	public void UnlockTankWithTicketsAfterDiamondShortageAndUseTrialCard()
	{
		using (TestHost t = Open("TankPanel.Show 15", s => s.vehicles[1].owned = false))
		{
			Assert.Equal("X2d", Tanks.trialCardCount.text);
			t.Run("call TankPanel.OnButtonTrialCard");
			Confirm(t);
			// One trial card is used, so 2 drops to 1 and the expiry time shows.
			Assert.Equal("X1d", Tanks.trialCardCount.text);
			Assert.True(Tanks.expireTime.gameObject.activeSelf);
			t.Run("call TankPanel.OnUnlockByDiamondClick"); // 300 < 800
			t.Host.Wait(1);
			Assert.True(CurrencyShortage.instance.pDiamond.activeSelf);
			t.Run("call CurrencyShortage.OnButtonCloseClicked");
			// After the diamond shortage, tickets pay: 80 are taken, which leaves the 20 checked
			// below.
			t.Run("call TankPanel.OnUnlockByTicketClick");
			Confirm(t);
			Assert.Contains("IS-2", Live<ShowRewards>().pTitle.text);
			Assert.True(Tank(15).mOwned);
			Assert.Equal(20, LocalAccount.Data.mTicket);
			Assert.False(Tanks.getTankRoot.gameObject.activeSelf);
			Assert.Equal(Color.white, Item(15).texture.color);
			Item(11).OnClicked();                                // locked, not on trial: the overlay is on until it is unlocked
			Assert.True(Tanks.locked.gameObject.activeSelf);
			// Tank 11 is bought with gold once confirmed, and the lock overlay then hides.
			t.Run("call TankPanel.OnUnlockByGoldClick");
			Confirm(t);
			Assert.True(Tank(11).mOwned);
			Assert.False(Tanks.locked.gameObject.activeSelf);
		}
	}

	[Fact]
	public void ShortGoldOpensShortagePromptAndSendsNothing()
	{
		using (TestHost t = Open("TankPanel.Show 11", s => { s.vehicles[1].owned = false; s.account.gold = 100; s.account.level = 1; }))
		{
			Assert.False(Tanks.buttonPurchaseByGold.isEnabled); // below the purchase level
			// The disabled button's handler is invoked directly, and it must only open the gold
			// shortage prompt.
			t.Run("call TankPanel.OnUnlockByGoldClick");
			t.Host.Wait(1);
			Assert.True(CurrencyShortage.instance.pGold.activeSelf);
			Assert.Equal(0, Sent(t, UserMessage.VehicleUnlock));
		}
	}

	[Fact]
	public void ExteriorsListBuyWithTicketsAndEquip()
	{
		using (TestHost t = Open("TankPanel.Show 8"))
		{
			t.Run("call TankPanel.OnButtonExterior");
			// The tank's 108, the purchasable 109 and kind 0 are listed, sorted so scene order
			// does not matter.
			Assert.Equal(new short[] { 0, 108, 109 }, UnityEngine.Object.FindObjectsOfType<ExteriorItem>().Select(x => x.ExteriorKind).OrderBy(x => x));
			Live<ExteriorItem>(x => x.ExteriorKind == 109).OnClicked();
			Assert.Equal("60", Tanks.ExteriorPage.purchasePrice.text);
			// Buys and equips in one step for 60 tickets, which leaves the 40 checked at the end.
			t.Run("call ExteriorPage.OnButtonPurchaseEquip");
			t.Host.Wait(2);
			Assert.Contains("Winter M24", Live<ShowRewards>().pTitle.text);
			Assert.Equal(109, LocalInventory.Get<Instance.Exterior>(Tank(8).mExterior).mKind);
			Assert.True(Live<ExteriorItem>(x => x.ExteriorKind == 109).statusEquiped.gameObject.activeSelf);
			// Kind 0 stands for no exterior: equipping it sets the tank's exterior to -1.
			Live<ExteriorItem>(x => x.ExteriorKind == 0).OnClicked();
			t.Run("call ExteriorPage.OnButtonEquip");
			t.Host.Wait(1);
			Assert.Equal(-1, Tank(8).mExterior);
			Assert.Equal(40, LocalAccount.Data.mTicket);
		}
	}

	[Fact]
	public void LoreAndDetailsShowTheTank()
	{
		using (TestHost t = Open("TankPanel.Show 8"))
		{
			t.Run("call TankPanel.OnButtonHandbook");
			Assert.Equal("A fast light tank that scouts ahead of the team.", Tanks.tankHandbookPage.mContent.text);
			t.Run("call VehicleDetails.Show 11");
			t.Host.Wait(1);
			AttributeDisplay a = Live<VehicleDetails>().attributes;
			Assert.Equal("1500", a.hpLabel.text);
			Assert.Equal("120/80/50", a.hullArmorLabel.text);
			Assert.NotNull(TankPanel.instance); // a popup over the garage
		}
	}

	[Fact]
	public void MasterySegmentRewardRedeemsOnceAndUpdatesNotice()
	{
		using (TestHost t = Open("TankPanel.Show 8"))
		{
			t.Run("call TankPanel.OnMasteryClick");
			Assert.Equal("150", Tanks.MasteryRoot.TankMasteryPoint.text);
			Assert.Contains("third class", Tanks.MasteryLabel.text);
			Assert.True(Tanks.MasteryNoticeSprite.gameObject.activeSelf);
			Assert.True(Live<MasteryItem>(x => x.gameObject.activeSelf).RewardBtn.isEnabled); // the tank's mastery quest, done: redeemable
			// The 100-point segment lies within the tank's 150 mastery points, so its reward can
			// be taken.
			Live<MasterySegmentItem>(x => x.MasterySegmentPointLabel.text == "100").OnMasterySegmentClick();
			t.Run("call MasterySegmentRewardUI.OnSegmentRewardGet");
			t.Host.Wait(2);
			Assert.Contains("X1000", t.Run("show ShowRewards"));
			Assert.Equal(1, Tank(8).mMasteryRedeemRecord);
			// The 1000 gold reward brings gold to 51000 and records one redemption, which also
			// clears the notice.
			Assert.Equal(51000, LocalAccount.Data.mGold);
			Assert.False(Tanks.MasteryNoticeSprite.gameObject.activeSelf);
		}
	}

	[Fact]
	public void EquipStaffRaisesAttributesAndDemountRemovesIt()
	{
		using (TestHost t = Open("TankPanel.Show 8"))
		{
			float hp = Tanks.tankShow.AttBars[2].Value;
			t.Run("click /TankPanel/staffs1"); // empty engine slot
			t.Host.Wait(1);
			Live<StaffItem>(x => x.instance.mID == 11).OnClicked();
			Assert.Contains("Mechanic", StaffPanel.instance.selectedInfo.staffName.text);
			t.Run("call StaffPanel.OnButtonEquip");
			t.Host.Wait(2);
			Assert.Equal(11, Tank(8).mStaffs[1]);
			Assert.Equal(11, Tanks.staffs[1].instance.mID);
			Assert.True(Tanks.tankShow.AttBars[2].Value > hp); // the Mechanic's hit point augment
			// The server keeps one id per slot, with -1 for empty: staff 10 is in slot 0, 11 is
			// now in slot 1, and slot 2 is still empty.
			Assert.Equal(new short[] { 10, 11, -1 }, t.Host.Server.State.vehicles[0].staff);
			t.Run("click /TankPanel/staffs1"); // a filled slot opens the barracks on this tank
			t.Host.Wait(1);
			// Several StaffInformation views exist, so the one shown for slot 1 is picked by its
			// visibility and slot icon.
			Live<StaffInformation>(x => x.gameObject.activeInHierarchy && x.root.gameObject.activeSelf && x.slotIcon.spriteName == "staff_slot_1").OnStaffDemountClick();
			t.Host.Wait(1);
			Assert.Equal(-1, Tank(8).mStaffs[1]);
		}
	}

	[Fact]
	public void BarracksSumsAugmentsAndDemountsAll()
	{
		using (TestHost t = Open("LobbyFlow.OnButtonBarracks", s => s.vehicles[0].staff = new short[] { 10, 11, 13 }))
		{
			StaffTankAssign a = StaffTankPanel.instance.tankAssign;
			Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<StaffTankItem>().Length);
			// Staff 10 at level 2 plus two level-1 staff gives 4. Demounting all empties every
			// slot, drops the total to 0 and leaves no attribute rows.
			Assert.Equal("[b]Total level 4[/b]", a.totalLevel.text);
			Assert.Equal(new[] { "Armor", "Damage", "Hit points", "Reload time" }, a.attributeGrid.GetComponentsInChildren<StaffTankAttribute>().Select(x => x.title.text).OrderBy(x => x));
			t.Run("call StaffTankAssign.OnButtonDemountAll");
			t.Host.Wait(1);
			Assert.Equal(new short[] { -1, -1, -1 }, Tank(8).mStaffs);
			Assert.Equal("[b]Total level 0[/b]", a.totalLevel.text);
			Assert.Empty(a.attributeGrid.GetComponentsInChildren<StaffTankAttribute>());
		}
	}

	[Fact]
	public void UpgradeStaffByFeedingOthers()
	{
		using (TestHost t = Open("LobbyFlow.OnButtonBarracks", s => s.staff[1].level = 4)) // the Mechanic past its rating's last level
		{
			t.Run("call StaffInformation.OnStaffUpgradeClick"); // the Sharpshooter, lv 2, on tank 8
			t.Host.Wait(1);
			StaffUpgradePanel p = StaffUpgradePanel.instance;
			foreach (short id in new short[] { 12, 14 }) Live<StaffItem>(x => x.instance.mID == id).OnClicked();
			Assert.Equal("[FFFFFFFF]Lv 3[-]", p.targetLv.text); // 2 x 30 exp, 50 needed at lv 2
			Assert.Equal("Exp 60/50", p.expValue.text);
			t.Run("call StaffUpgradePanel.OnButtonUpgrade");
			t.Host.Wait(6);
			Instance.Staff s = LocalInventory.Get<Instance.Staff>(10);
			Assert.Equal(3, s.mLevel);
			// 60 experience against the 50 needed gives one level up with 10 left over, which is
			// 0.1 of the next level's 100.
			Assert.Equal(10, s.mExperience);
			// Both fed staff are consumed.
			Assert.Null(LocalInventory.Get<Instance.Staff>(12));
			Assert.Null(LocalInventory.Get<Instance.Staff>(14));
			Assert.Equal(0.1f, p.expBarCurrent.value, 3);
			Live<StaffItem>(x => x.instance.mID == 11).OnClicked(); // past the table: no experience as material
			Assert.Equal("Exp 10/100", p.expValue.text);
		}
	}

	[Fact]
	public void StaffCatalogueFiltersByRatingWithOwnedCounts()
	{
		using (TestHost t = Open("LobbyFlow.OnButtonBarracks"))
		{
			t.Run("call StaffTankPanel.SetTab Handbook");
			t.Run("call StaffHandbook.OnButtonTab 1");
			StaffHandbookItem i = Live<StaffHandbookItem>(x => x.gameObject.activeSelf);
			// Tab 1 leaves exactly one catalogue entry visible, with three owned.
			Assert.Single(UnityEngine.Object.FindObjectsOfType<StaffHandbookItem>(), x => x.gameObject.activeSelf);
			Assert.Equal("[b]Owned: 3[/b]", i.owned.text);
			i.OnButtonClick();
			StaffInformation d = StaffTankPanel.instance.handbook.detailStaff;
			Assert.Contains("Sharpshooter", d.staffName.text);
			d.OnButtonPreviewClick();
			// The preview lists that staff's two skills in order.
			Assert.Equal(new[] { "[b]Firepower[/b]", "[b]Quick hands[/b]" }, d.mSkillPreviewItems.Select(x => x.mName.text));
		}
	}

	[Fact]
	public void OpenChestsRevealGrantedStaffAndRefreshCounts()
	{
		using (TestHost t = Open("ChestItem.OnButtonChest", s => s.chests[0].stack = 6))
		{
			// The seeded stack, raised to 6 supply crates.
			Assert.Equal("6", Live<ChestItem>().RemainCnt.text);
			t.Run("call ChestDisplay.OnButtonOpenChest3"); // the free elite crate
			t.Host.Wait(4);
			Assert.Contains("Sharpshooter", Live<ChestStaffItem>(x => x.gameObject.activeSelf).staffName.text); // the first staff of the crate's quality
			Assert.False(Live<ChestDisplay>().freeTag.gameObject.activeSelf);
			t.Run("call ChestStaffPanel.OnBtnBackClick");
			t.Run("call ChestDisplay.OnButtonOpenChest2"); // five supply crates
			t.Host.Wait(5);
			// The five seeded staff come first. One from the elite crate and five from the supply
			// crates make the 6 new entries, and each must be in the local inventory.
			short[] granted = t.Host.Server.State.staff.Skip(5).Select(x => x.id).ToArray();
			Assert.Equal(6, granted.Length);
			Assert.All(granted, id => Assert.NotNull(LocalInventory.Get<Instance.Staff>(id)));
			Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<ChestStaffItem>().Count(x => x.gameObject.activeSelf));
			// 6 minus the 5 opened leaves 1, so the free crate took none from this stack.
			Assert.Equal("1", Live<ChestItem>().RemainCnt.text);
			Assert.Equal("[b]Crates left: 1[/b]", ChestStaffPanel.instance.chestRemainCntLabel.text);
			t.Run("call ChestStaffPanel.OnButtonOpenMoreOrGetMore"); // one left: to the store
			t.Host.Wait(1);
			Assert.Null(ChestStaffPanel.instance);
		}
	}

	[Fact]
	public void EmptySlotWithNothingToEquipOffersChests()
	{
		// Removing every kind-3 staff leaves nothing for the armor slot, so clicking it raises an
		// offer of chests, which Confirm accepts.
		using (TestHost t = Open("TankPanel.Show 8", s => s.staff.RemoveAll(x => x.kind == 3)))
		{
			t.Run("click /TankPanel/staffs2"); // no armor staff spare
			Confirm(t);
			Assert.NotNull(Live<ChestDisplay>());
			t.Run("call ChestDisplay.OnButtonOpenChest4"); // no elite crates
			t.Host.Wait(1);
			// So the request never reaches the server log.
			Assert.Equal(0, Sent(t, UserMessage.ChestOpen));
		}
	}
}
