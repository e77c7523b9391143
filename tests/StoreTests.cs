using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests
{
	static TestHost Login(Action<GameServer.AccountState> account = null, string publisher = "Default", Action<GameServer.State> state = null)
	{
		TestHost t = new TestHost(publisher, s => { if (account != null) account(s.account); if (state != null) state(s); });
		if (publisher == "Default") t.LoginAs("Tester"); else t.Until(() => t.Scene == GameUtility.LobbyLevel);
		t.Host.Wait(1);
		return t;
	}

	/// <summary>
	/// FindObjectOfType gives null when no such object exists, which the shortage test relies on to
	/// prove a panel closed.
	/// </summary>
	static T Live<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	static void Open(TestHost t, Merchandise tab)
	{
		StorePanel.Show(tab);
		t.Host.Wait(1);
	}

	/// <summary>
	/// Returns the i-th child of the Diamond tab's grid. In these tests index 0 is the week card,
	/// index 1 the month card, and index 2 a diamond pack priced at 588 tickets.
	/// </summary>
	static StoreDiamondItem Diamond(int i) { return StorePanel.instance.panels[(int)Merchandise.Diamond].GetComponent<StoreDiamond>().pGrid.GetChildList()[i].GetComponent<StoreDiamondItem>(); }

	/// <summary>
	/// The Wait(2) lets the confirmed request's outcome reach LocalAccount before the callers
	/// assert on balances.
	/// </summary>
	static void Confirm(TestHost t)
	{
		t.Run("call Notification.OnButtonOK");
		t.Host.Wait(2);
	}

	[Fact]
	public void GiftPackBoughtWithTicketsShowsItsContents()
	{
		using (TestHost t = Login())
		{
			t.Run("call LobbyFlow.OnButtonStore");
			t.Host.Wait(1);
			t.Run("call StoreHotSellingItem.OnButtonSellingItemClicked");
			Assert.Contains("pDetail: label \"Contents: Gold. Diamonds. \"", t.Run("show StoreShowReward"));
			t.Run("call StoreShowReward.OnButtonBuyClicked");
			t.Until(() => ShowRewards.instance != null);
			string shown = t.Run("show ShowRewards");
			Assert.Contains("X5000", shown);
			Assert.Contains("X50", shown);
			Assert.Equal(40, LocalAccount.Data.mTicket);
			Assert.Equal(55000, LocalAccount.Data.mGold);
			Assert.Contains(1, t.Host.Server.State.salesPurchased);
			Assert.True(Live<StoreHotSellingItem>().pPurchasedTag.activeSelf);
		}
	}

	[Fact]
	public void CardsAndDiamondsBoughtWithTicketsChangeBalanceAndDaysLeft()
	{
		// 1000 tickets cover two week cards at 68 each plus the 588-ticket pack.
		using (TestHost t = Login(a => a.ticket = 1000))
		{
			Open(t, Merchandise.Diamond);
			Diamond(0).OnButtonPurchaseGold();
			t.Host.Wait(1);
			Assert.Contains("Spend :tickets68 on a week card?", t.Run("show Notification"));
			Confirm(t);
			Assert.Contains("StoreDiamondItem0/leftDay: label \"7 days left\"", t.Run("show StorePanel"));
			Diamond(0).OnButtonPurchaseGold();
			Confirm(t);
			// Days stack: one card gives 7 days left, and a second one gives 14.
			Assert.Equal(14, LocalAccount.GetLeftWeekDay());
			Diamond(2).OnButtonPurchaseGold();
			Confirm(t);
			Assert.Equal(300 + 588, LocalAccount.Data.mDiamond);
			// 1000 - 68 - 68 - 588 leaves 276 tickets, while diamonds go from the starting 300 to
			// 888.
			Assert.Equal(1000 - 68 - 68 - 588, LocalAccount.Data.mTicket);
		}
	}

	[Fact]
	public void SlotRaffleFiveSpinsShowsTheDrawnRewards()
	{
		using (TestHost t = Login(a => a.ticket = 300))
		{
			t.Run("call LobbyFlow.OnButtonStoreSlot");
			t.Host.Wait(1);
			StoreSlot slot = Live<StoreSlot>();
			slot.pSlotBtnFive.OnButtonClicked();
			// Allows 30 seconds instead of the default 20 before the reward panel must appear.
			t.Until(() => ShowRewards.instance != null, 30);
			Assert.Equal(5, slot.pSlotContainer.Rewards().Count);
			// Five spins from 300 tickets leave 30, so the five cost 270 together.
			Assert.Equal(30, LocalAccount.Data.mTicket);
			Assert.Equal(5, LocalAccount.Data.mRaffleTimes);
			// The spin count is kept both on the account and in PlayerPrefs.
			Assert.Equal(5, PlayerPrefs.GetInt(StoreSlot.RaffleTimesKey));
			t.Host.Wait(1);
			Assert.Contains("pRaffleTimes: label \"Spins 5/200\"", t.Run("show StoreSlot"));
		}
	}

	[Fact]
	public void WPStoreSellsATankAndTheWPChestOpens()
	{
		using (TestHost t = Login(a => a.wpTicket = 500))
		{
			t.Run("call LobbyFlow.OnButtonWPStore");
			t.Host.Wait(1);
			t.Run("call WPStorePanel.OnChangeTab 1");
			t.Host.Wait(1);
			// Picks the tank by its shown name. The following assert checks the same tank as
			// vehicle kind 15.
			UnityEngine.Object.FindObjectsOfType<WPStoreItem>().First(i => i.mName.text == "[b]IS-2[/b]").OnPurchaseClick();
			Confirm(t);
			Assert.True(LocalInventory.GetVehicleByKind(15).mOwned);
			// 500 WP tickets less the tank's price leave 200.
			Assert.Equal(200, LocalAccount.Data.mWPTicket);
			t.Run("call WPStorePanel.OnChangeTab 0");
			t.Run("call WPStorePanel.OnOpenChestClick");
			t.Until(() => WPChestDisplayPanel.instance != null);
			t.Host.Wait(3);
			Assert.Contains("wpticketsLabel: label \":wp +1\"", t.Run("show WPChestDisplayPanel"));
			Assert.Equal(12, LocalAccount.Data.mTicket);
			Assert.Equal(201, LocalAccount.Data.mWPTicket);
		}
	}

	[Fact]
	public void VipPanelShowsLevelBarAndBonusesFromPoints()
	{
		using (TestHost t = Login(a => a.premiumPoint = 150))
		{
			t.Run("call LobbyFlow.OnButtonVIP");
			t.Host.Wait(1);
			string ui = t.Run("show VIPPanel");
			Assert.Contains("rank: label \"2\nVIP\"", ui);   // 100 reached, 500 not: the rule list's VIP2
			// The bar is points over the next threshold: 150 / 500 = 0.3. The label's 350 is 500 -
			// 150.
			Assert.Contains("exp: bar 0.3", ui);
			Assert.Contains("expTips: label \"350 more points to reach VIP 3\"", ui);
			Assert.Contains("label_bonus: label \"[b]VIP 2 benefits[/b]\"", ui);
			t.Run("click /VIPPanel/root/NormalPanel/btnNext");
			// btnNext pages the benefits list past VIP 2.
			Assert.Contains("Crew purchases a day: 3", t.Run("show VIPPanel"));
			t.Run("click /VIPPanel/root/NormalPanel/btnRecharge");
			t.Host.Wait(1);
			Assert.True(StorePanel.instance.panels[(int)Merchandise.Diamond].gameObject.activeSelf);
		}
	}

	[Fact]
	public void CurrencyShortageLeadsToTheStoreTabSellingIt()
	{
		using (TestHost t = Login(a => a.ticket = 10))
		{
			t.Run("call LobbyFlow.OnButtonWPStore");
			t.Host.Wait(1);
			t.Run("call WPStorePanel.OnOpenChestClick");
			t.Host.Wait(1);
			// 10 tickets are not enough for the chest, so the ticket variant of the shortage
			// dialog shows.
			Assert.True(CurrencyShortage.instance.pTicket.activeSelf);
			t.Run("call TankPointNotEnough.OnButtonGotoClicked");
			t.Host.Wait(1);
			// Going to the store closes the WP store.
			Assert.Null(Live<WPStorePanel>());
			Assert.True(StorePanel.instance.panels[(int)Merchandise.Ticket].gameObject.activeSelf);
			t.Run("call CurrencyShortage.Show Diamond");
			t.Host.Wait(1);
			t.Run("call DiamondNotEnough.OnButtonGotoClicked");
			t.Host.Wait(1);
			Assert.True(StorePanel.instance.panels[(int)Merchandise.Diamond].gameObject.activeSelf);
			// The shortage was decided on the client, since no chest-open request reached the
			// server.
			Assert.DoesNotContain("WPChestOpen", t.Host.Server.Log);
		}
	}

	[Fact]
	public void PaymentStaysUnpaidAndOnlyTheServersRechargeCreditsTickets()
	{
		using (TestHost t = Login(null, "QUICKSDK"))
		{
			long tickets = LocalAccount.Data.mTicket;
			// A payment made through the publisher path changes nothing by itself.
			ServerUtils.PayFor(GoodsTable.Get(0), 1, 0);
			t.Host.Wait(2);
			Assert.Equal(tickets, LocalAccount.Data.mTicket);
			Open(t, Merchandise.Featured);
			StoreFeaturedFirstCharge first = Live<StoreFeaturedFirstCharge>();
			// Before any charge, the first-charge button sends the player to the Diamond tab
			// instead of claiming.
			first.OnChargeButtonClicked();
			Assert.True(StorePanel.instance.panels[(int)Merchandise.Diamond].gameObject.activeSelf);
			Assert.DoesNotContain("SalesRewardPurchase", t.Host.Server.Log);

			// Only the server-side recharge credits the account: 60 tickets and 6 of money spent.
			t.Host.Server.Recharge(LocalAccount.Data.mAccountID, 0);
			t.Host.Wait(1);
			Assert.Equal(tickets + 60, LocalAccount.Data.mTicket);
			Assert.Equal(6, LocalAccount.Data.mMoneySpent);
			// Setting the tab again refreshes the button into its claim state.
			StorePanel.instance.SetTab(Merchandise.Featured);
			Assert.Equal("[b]Claim the first-charge gift[/b]", first.pChargeLabel.text);
			first.OnChargeButtonClicked();
			t.Until(() => ShowRewards.instance != null);
			Assert.Contains("You got the IS-2!", t.Run("show ShowRewards"));
			Assert.Equal(400, LocalAccount.Data.mDiamond);
			Assert.Contains(0, LocalRewards.SalesPurchasedList);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<ShowRewards>());   // the gift's two rewards in one frame load one panel
		}
	}

	[Fact]
	public void CardDaysAreCappedAndNothingIsSent()
	{
		using (TestHost t = Login(a => { a.ticket = 1000; a.weekCard = 26 * 86400; a.monthCard = 70 * 86400; }))
		{
			Open(t, Merchandise.Diamond);
			Diamond(0).OnButtonPurchaseGold();
			t.Host.Wait(1);
			Assert.Contains("at most 30 days", t.Run("show Notification"));
			t.Run("call Notification.OnButtonOK");
			t.Host.Wait(1);
			Diamond(1).OnButtonPurchaseGold();
			t.Host.Wait(1);
			Assert.Contains("at most 90 days", t.Run("show Notification"));
			t.Run("call Notification.OnButtonOK");
			t.Host.Wait(1);
			Assert.DoesNotContain("FreecaPurchase", t.Host.Server.Log);
			// Both refusals send no purchase request and leave the 1000 tickets untouched.
			Assert.Equal(1000, LocalAccount.Data.mTicket);
		}
	}

	[Fact]
	public void PurchasesRefusedBeforeSendingWhenOwnedOrUnaffordable()
	{
		// Marks vehicle kind 15 as owned, so the slot's grand prize is already held.
		using (TestHost t = Login(null, "Default", s => s.vehicles.Find(v => v.kind == 15).owned = true))
		{
			Open(t, Merchandise.Slot);
			Live<StoreSlot>().pSlotBtnOne.OnButtonClicked();
			Assert.Contains("You already own the grand prize.", t.Run("show Popup"));
			Open(t, Merchandise.Featured);
			StoreFeaturedHotSelling hot = Live<StoreFeaturedHotSelling>();
			// Hot-selling item 2 costs more than the default account's tickets, so buying it ends
			// in the shortage dialog.
			hot.pSellingItems[2].OnButtonSellingItemClicked();
			hot.pShowReward.OnButtonBuyClicked();
			t.Host.Wait(1);
			Assert.True(CurrencyShortage.instance.pTicket.activeSelf);
			Assert.DoesNotContain("Raffle", t.Host.Server.Log);
			Assert.DoesNotContain("SalesRewardPurchase", t.Host.Server.Log);
		}
	}
}
