/*
 * Builds client requests for the game server and sends them. Each public method creates a
 * NetPacket for one UserMessage, pushes its arguments in a fixed order, and either sends it
 * through Servers.Forward or hands it to ConfirmSend. ConfirmSend shows an OK/Cancel notification
 * and attaches the packet as callback data; the shared callbackOK delegate sends it on OK, and
 * callbackCancel releases it on close. The push order and the Push overload picked for each value
 * (short, int, long, bool or string, with or without an encoding) fix the packet layout. PayFor
 * and AmazonShopBuy act only for particular publishers.
 */
using System;
using System.Text;

using UnityEngine;

public class ServerUtils
{
    /// <summary>
    /// Each delegate is created once, on the first confirmation, and reused afterwards. The packet
    /// travels as the notification's callback argument, not in these fields.
    /// </summary>
    static Delegates.Callback1 callbackOK;
    static Delegates.Callback1 callbackCancel;

    /// <summary>
    /// When confirmText is non-null, the player is asked before the purchase goes out; when it is
    /// null, the packet is sent at once.
    /// </summary>
    static public void PurchaseDiamond(short option, string confirmText)
    {
        NetPacket pack = NetPacket.Create(UserMessage.PurchaseDiamond);
        pack.Push(option);
        ConfirmSend(confirmText, pack);
    }

    static public void PurchaseTicket(short option, string confirmText)
    {
        NetPacket pack = NetPacket.Create(UserMessage.PurchaseTicket);
        pack.Push(option);
        ConfirmSend(confirmText, pack);
    }

    static public void VehicleUnlock(short vehicleKind, Currency currency, string confirmContent)
    {
        NetPacket pack = NetPacket.Create(UserMessage.VehicleUnlock);
        pack.Push(vehicleKind);
        // The currency enum is narrowed to a short and follows the vehicle kind.
        pack.Push((short)currency);
        ConfirmSend(confirmContent, pack);
    }

    static public void VehicleUpgrade(short vehicleID, short slot)
    {
        NetPacket pack = NetPacket.Create(UserMessage.VehicleUpgrade);
        pack.Push(vehicleID);
        pack.Push(slot);
        // Upgrade, equip and demount requests skip confirmation and go straight to
        // Servers.Forward.
        Servers.Forward.Send(pack);
    }

    static public void VehicleEquipStaff(short vehicleID, short staffID)
    {
        NetPacket pack = NetPacket.Create(UserMessage.VehicleEquipStaff);
        pack.Push(vehicleID);
        pack.Push(staffID);
        Servers.Forward.Send(pack);
    }

	static public void VehicleDemountStaff(short vehicleID, short staffID)
	{
        NetPacket pack = NetPacket.Create(UserMessage.VehicleDemountStaff);
        pack.Push(vehicleID);
        pack.Push(staffID);
        Servers.Forward.Send(pack);
    }

    static public void StaffUpgrade(short staffID, short[] materials)
    {
        NetPacket pack = NetPacket.Create(UserMessage.StaffUpgrade);
        pack.Push(staffID);
        // The material count goes first as a short, followed by the IDs. For example, staffID 3
        // with materials {5, 9} pushes 3, 2, 5, 9.
        pack.Push((short)materials.Length);
        for (int i = 0; i < materials.Length; ++i)
            pack.Push(materials[i]);
        Servers.Forward.Send(pack);
    }
	
	static public void ExteriorEquip(short vehicleID, short exteriorID)
	{
        NetPacket pack = NetPacket.Create(UserMessage.VehicleEquipExterior);
        pack.Push(vehicleID);
        pack.Push(exteriorID);
        Servers.Forward.Send(pack);
	}
	
	static public void ExteriorPurchase(short exteriorKind)
	{
        NetPacket pack = NetPacket.Create(UserMessage.PurchaseExterior);
        pack.Push(exteriorKind);
        Servers.Forward.Send(pack);
    }

    static public void CrewSync(short[] crew)
    {
        NetPacket pack = NetPacket.Create(UserMessage.CrewSync);
        // Exactly four entries are pushed, with no count. crew needs at least four elements or the
        // indexing throws, and any entries past the fourth are not sent.
        for (int i = 0; i < 4; ++i)
            pack.Push(crew[i]);
        Servers.Forward.Send(pack);
    }

    static public void WarhornPurchase(string confirmText, params short[] amounts)
    {
        NetPacket pack = NetPacket.Create(UserMessage.WarhornPuchase);
        // No count precedes the amounts, so the number of shorts sent depends only on how many the
        // caller passes.
        for( int i = 0; i < amounts.Length; ++i )
            pack.Push( amounts[i] );
        ConfirmSend( confirmText, pack );
    }

    static public void PostPayCrewRedeem(short level, short batch)
    {
        NetPacket pack = NetPacket.Create(UserMessage.PostPayCrewRedeem);
        pack.Push(level);
        pack.Push(batch);
        Servers.Forward.Send(pack);
    }

    static public void CrewFusion(short targetID, short Count, short[] materialIDs)
    {
        NetPacket pack = NetPacket.Create(UserMessage.CrewFusion);
        pack.Push(targetID);
        // Count is pushed exactly as given; it is not derived from materialIDs, and every element
        // of materialIDs follows it.
        pack.Push(Count);
        for (int i = 0; i != materialIDs.Length; ++i)
            pack.Push(materialIDs[i]);
        Servers.Forward.Send(pack);
    }

    static public void CrewRecruit(short type, short count, bool free)
    {
        NetPacket pack = NetPacket.Create(UserMessage.CrewRecruit);
        pack.Push(type);
        pack.Push(count);
        // The bool is encoded as a short: 1 when free, 0 otherwise.
        pack.Push(free ? (short)1 : (short)0);
        Servers.Forward.Send(pack);
    }

    static public void CrewEvolve(short targetID, params short[] materialID)
    {
        NetPacket pack = NetPacket.Create(UserMessage.CrewEvolve);
        pack.Push(targetID);
        // As in WarhornPurchase, the material IDs follow the target with no count prefix.
        for (int i = 0; i < materialID.Length; ++i)
            pack.Push(materialID[i]);
        Servers.Forward.Send(pack);
    }
    #region Skilltree
    static public void SkilltreeResearch(short kind, short level, string confirmText, bool confirm = true)
    {
        NetPacket pack = NetPacket.Create(UserMessage.SkilltreeResearch);
        pack.Push(kind);
        pack.Push(level);

        // When confirm is false, confirmText is ignored and the request is sent unconfirmed.
        if (confirm)
            ConfirmSend(confirmText, pack);
        else
            Servers.Forward.Send(pack);
    }

    static public void SkilltreeResearchCancel(short kind, short level, string confirmText)
    {
        NetPacket pack = NetPacket.Create(UserMessage.SkilltreeResearchCancel);
        pack.Push(kind);
        pack.Push(level);
        // Cancelling and instant finishing always go through ConfirmSend, so they are confirmed
        // whenever the text is non-null.
        ConfirmSend(confirmText, pack);
    }

    static public void SkilltreeInstantResearch(short kind, short level, string confirmText)
    {
        NetPacket pack = NetPacket.Create(UserMessage.SkilltreeInstantFinish);
        pack.Push(kind);
        pack.Push(level);
        ConfirmSend(confirmText, pack);
    }

    static public void SkilltreeResearchCheckin(short kind)
    {
        NetPacket pack = NetPacket.Create(UserMessage.SkilltreeResearchCheckin);
        pack.Push(kind);
        Servers.Forward.Send(pack);
    }
    #endregion

    #region Calendar
    static public void CalendarMarkToday()
    {
        NetPacket pack = NetPacket.Create(UserMessage.CalendarMarkToday);
        // These calendar and reward requests carry nothing but the message ID.
        Servers.Forward.Send(pack);
    }

    static public void CalendarRectify()
    {
        NetPacket pack = NetPacket.Create(UserMessage.CalendarRectify);
        Servers.Forward.Send(pack);
    }

    static public void CalendarRewardRedeem(short index)
    {
        NetPacket pack = NetPacket.Create(UserMessage.CalendarRewardRedeem);
        // The index is sent as a short.
        pack.Push(index);
        Servers.Forward.Send(pack);
    }
    #endregion

    #region Login Reward
    static public void LoginRewardRedeem()
    {
        NetPacket pack = NetPacket.Create(UserMessage.LoginRewardRedeem);
        Servers.Forward.Send(pack);
    }
    #endregion

    #region Rank Reward
    static public void RankRewardRedeem(short rank)
    {
        NetPacket pack = NetPacket.Create(UserMessage.RankRewardRedeem);
        pack.Push(rank);
        Servers.Forward.Send(pack);
    }
    #endregion 

    #region Online Reward
    static public void OnlineRewardRedeem()
    {
        NetPacket pack = NetPacket.Create(UserMessage.OnlineRewardRedeem);
        Servers.Forward.Send(pack);
    }
    #endregion

    #region Check in Reward
    static public void CheckInRewardRedeem()
    {
        NetPacket pack = NetPacket.Create(UserMessage.CheckInRewardRedeem);
        Servers.Forward.Send(pack);
    }
    #endregion

    #region Levelup Reward
    static public void LevelupRewardRedeem()
    {
        NetPacket pack = NetPacket.Create(UserMessage.LevelupRewardRedeem);
        Servers.Forward.Send(pack);
    }
    #endregion

    #region Daily Victories Reward
    static public void DailyVictoriesRewardRedeem()
    {
        NetPacket pack = NetPacket.Create(UserMessage.DailyVictoriesRewardRedeem);
        Servers.Forward.Send(pack);
    }
    #endregion
    
    #region Quest
    static public void QuestRewardRedeem(short kind)
    {
        NetPacket pack = NetPacket.Create(UserMessage.QuestRewardRedeem);
        // Quest redemption sends the quest kind, while activity redemption sends an index; both
        // are shorts.
        pack.Push(kind);
        Servers.Forward.Send(pack);
    }

    static public void QuestActivityRewardRedeem(short index)
    {
        NetPacket pack = NetPacket.Create(UserMessage.QuestActivityRewardRedeem);
        pack.Push(index);
        Servers.Forward.Send(pack);
    }
	#endregion
	
	#region Chat
	static public void ChatMessage(short type, string message, int whisperTo = 0)
	{
        NetPacket pack = NetPacket.Create(UserMessage.Chat);
        pack.Push(type);
        // The int whisperTo is written only when type is 2, between the type and the message. For
        // every other type, the message follows the type directly.
        if (type == 2)
            pack.Push(whisperTo);
        pack.Push(message);
        Servers.Forward.Send(pack);
    }

    static public void SpeakerPurchase(short count)
    {
        NetPacket pack = NetPacket.Create(UserMessage.SpeakerPurchase);
        // The speaker count is a short.
        pack.Push(count);
        Servers.Forward.Send(pack);
    }
    #endregion
	
	#region Contact 
	static public void ContactRemove(int contactID, string confirmText)
	{
        NetPacket pack = NetPacket.Create(UserMessage.ContactRemove);
        pack.Push(contactID);
        // Removal is confirmed first when confirmText is non-null; the contact ID is pushed as an
        // int.
        ConfirmSend( confirmText, pack );
	}
	
	static public void ContactSuggestion()
	{
        NetPacket pack = NetPacket.Create(UserMessage.ContactSuggestion);
        Servers.Forward.Send(pack);
	}
	
	static public void ContactRequestByName(string requestee)
	{
        NetPacket pack = NetPacket.Create(UserMessage.ContactRequestByName);
        // The name uses the default string overload of Push, with no explicit encoding.
        pack.Push(requestee);
        Servers.Forward.Send(pack);
    }
	
	static public void ContactRequestByID(int requestee)
	{
        NetPacket pack = NetPacket.Create(UserMessage.ContactRequestByID);
        pack.Push(requestee);
        Servers.Forward.Send(pack);
	}

    static public void ContactRequestApprove(int requester)
    {
        NetPacket pack = NetPacket.Create(UserMessage.ContactRequestApprove);
        pack.Push(requester);
        Servers.Forward.Send(pack);
    }

    static public void ContactRequestReject(int requester)
    {
        NetPacket pack = NetPacket.Create(UserMessage.ContactRequestReject);
        pack.Push(requester);
        Servers.Forward.Send(pack);
    }

    static public void ContactRequestRetrieve(int requestee)
	{
        NetPacket pack = NetPacket.Create(UserMessage.ContactRequestRetrieve);
		pack.Push( requestee );
        Servers.Forward.Send(pack);
    }
	#endregion 
	
	#region Platoon
	static public void PlatoonCreate(GameMode mode)
	{
		// The local mode is set before the request is sent, so it changes whatever the server
		// replies.
		ModeSelection.CurrentMode = mode;

        NetPacket pack = NetPacket.Create(UserMessage.PlatoonCreate);
        pack.Push((short)mode);
        Servers.Forward.Send(pack);
	}
	
	static public void PlatoonLeave()
	{
        NetPacket pack = NetPacket.Create(UserMessage.PlatoonLeave);
        Servers.Forward.Send(pack);
	}
	
	static public void PlatoonListRequest(long begPublishTime)
	{
        NetPacket pack = NetPacket.Create(UserMessage.PlatoonListRequest);
        // The start time is pushed as a long.
        pack.Push(begPublishTime);
        Servers.Forward.Send(pack);
    }

    static public void PlatoonPublish()
    {
        NetPacket pack = NetPacket.Create(UserMessage.PlatoonPublish);
        Servers.Forward.Send(pack);
    }

    static public void PlatoonJoin(int platoonID)
    {
        NetPacket pack = NetPacket.Create(UserMessage.PlatoonJoin);
        pack.Push(platoonID);
        Servers.Forward.Send(pack);
    }

    static public void PlatoonQuickJoin()
    {
        NetPacket pack = NetPacket.Create(UserMessage.PlatoonQuickJoin);
        Servers.Forward.Send(pack);
    }

    static public void PlatoonKick(int AccountID)
    {
        NetPacket pack = NetPacket.Create(UserMessage.PlatoonKick);
        pack.Push(AccountID);
        Servers.Forward.Send(pack);
    }
	
	static public void PlatoonInvite(int[] targets)
	{
		// An empty target list sends nothing.
		if (targets.Length <= 0)
			return;

        NetPacket pack = NetPacket.Create(UserMessage.PlatoonInvite);
        // The count comes from targets.Length, an int, unlike StaffUpgrade, which narrows its
        // count to a short.
        pack.Push(targets.Length);
        for (int i = 0; i < targets.Length; ++i)
            pack.Push(targets[i]);
        Servers.Forward.Send(pack);
    }

    static public void PlatoonInviteReply(short reject)
    {
        NetPacket pack = NetPacket.Create(UserMessage.PlatoonInviteReply);
        // The reply flag and the ready flag are shorts supplied by the caller, not bools.
        pack.Push(reject);
        Servers.Forward.Send(pack);
    }

    static public void PlatoonReady(short ready)
    {
        NetPacket pack = NetPacket.Create(UserMessage.PlatoonReady);
        pack.Push(ready);
        Servers.Forward.Send(pack);
    }
    #endregion

    #region Piece Shop
    static public void Raffle(short count)
    {
        NetPacket pack = NetPacket.Create(UserMessage.Raffle);
        // The raffle count is a short.
        pack.Push(count);
        Servers.Forward.Send(pack);
    }

    static public void PieceShopManualRefresh()
    {
        NetPacket pack = NetPacket.Create(UserMessage.PieceShopManualRefresh);
        Servers.Forward.Send(pack);
    }

    static public void PieceShopRefresh()
    {
        NetPacket pack = NetPacket.Create(UserMessage.PieceShopRefresh);
        Servers.Forward.Send(pack);
    }

    static public void PieceShopPurchase(short index, short pieceKind, long amount)
    {
        NetPacket pack = NetPacket.Create(UserMessage.PieceShopPurchase);
        pack.Push(index);
        pack.Push(pieceKind);
        // The amount is a long, pushed after the index and piece kind.
        pack.Push(amount);
        Servers.Forward.Send(pack);
    }
    #endregion

    #region Chest Opening
    static public void ChestOpen(short type, short count, short free)
    {
        NetPacket pack = NetPacket.Create(UserMessage.ChestOpen);
        pack.Push(type);
        pack.Push(count);
        // Here free is already a short from the caller, unlike CrewRecruit, which converts a bool.
        pack.Push(free);
        Servers.Forward.Send(pack);
    }

    static public void WPChestOpen(short index)
    {
        NetPacket pack = NetPacket.Create(UserMessage.WPChestOpen);
        pack.Push(index);
        Servers.Forward.Send(pack);
    }
    #endregion

	#region WP
	static public void WPStorePurchase(short itemID, string confirmStr)
	{
		NetPacket pack = NetPacket.Create( UserMessage.WPStorePurchase );
		pack.Push( itemID );
		// Store purchases are confirmed when confirmStr is non-null.
		ConfirmSend( confirmStr, pack );
	}
	#endregion Chest

    #region
    static public void ChestPurchase(short type)
    {
        NetPacket pack = NetPacket.Create(UserMessage.ChestPurchase);
        pack.Push(type);
        // Chest and card purchases send only the type, with no confirmation.
        Servers.Forward.Send(pack);
    }

	static public void FreecaPurchase(short type)
    {
        NetPacket pack = NetPacket.Create(UserMessage.FreecaPurchase);
        pack.Push(type);
        Servers.Forward.Send(pack);
    }
    #endregion
	
	#region Trial Card
	static public void TrialCardConsume(short kind, string confirmContent)
	{
        NetPacket pack = NetPacket.Create(UserMessage.TrialCardComsume);
        pack.Push(kind);
        // Consuming a trial card is confirmed first when confirmContent is non-null.
        ConfirmSend(confirmContent, pack);
	}

    #region Post pay
    static public void PostPayChestRedeem(short type)
    {
        NetPacket pack = NetPacket.Create(UserMessage.PostPayChestRedeem);
        pack.Push(type);
        Servers.Forward.Send(pack);
    }
    #endregion

	#endregion
	
	#region Mail
	static public void MailFetch(bool bFetchAll, long mailID = 0)
	{
        NetPacket pack = NetPacket.Create(UserMessage.MailRedeem);
        // bFetchAll is encoded as 1 or 0. mailID is always pushed, defaulting to 0 when only the
        // flag is given.
        pack.Push(bFetchAll ? (short)1 : (short)0);
        pack.Push(mailID);
        Servers.Forward.Send(pack);
	}
	#endregion
	
	#region Ladder
	static public void LadderLoad()
	{
        NetPacket pack = NetPacket.Create(UserMessage.LadderLoad);
        Servers.Forward.Send(pack);
    }

	static public void RedeemLadderSeasonBonus()
	{
        NetPacket pack = NetPacket.Create(UserMessage.LadderRedeemSeasonBonus);
        Servers.Forward.Send(pack);
    }

	static public void LeaderboardLoad(LeaderboardType _type)
	{
		NetPacket pack = NetPacket.Create(UserMessage.LeaderboardLoad);
		
		// The leaderboard type is sent as an int here, whereas LeaderboardRewardLoad sends the
		// same enum as a short.
		int index = (int)_type;
		
		pack.Push(index);
		
		Servers.Forward.Send(pack);
	}
	
	static public void LeaderboardRewardLoad(LeaderboardType type)
	{
		NetPacket pack = NetPacket.Create(UserMessage.LeaderboardSeasonLoad);
		pack.Push((short)type);
		Servers.Forward.Send(pack);
	}

	static public void RedeemLadderDailyBonus()
	{
        NetPacket pack = NetPacket.Create(UserMessage.LadderRedeemDailyBonus);
        Servers.Forward.Send(pack);
    }

    static public void RedeemLadderRankBonus(short rank)
    {
        NetPacket pack = NetPacket.Create(UserMessage.LadderRedeemRankBonus);
        // The rank is a short.
        pack.Push(rank);
        Servers.Forward.Send(pack);
    }
    #endregion
    #region qqhall

    static public void RedeemQQHallNew()
    {
        // These redemptions send only the message ID.
        NetPacket pack = NetPacket.Create(UserMessage.QQHallRedeemNew);
        Servers.Forward.Send(pack);
    }

    static public void RedeemQQHallDaily()
    {
        NetPacket pack = NetPacket.Create(UserMessage.QQHallRedeemDaily);
        Servers.Forward.Send(pack);
    }

    static public void RedeemQQHallLv()
    {
        NetPacket pack = NetPacket.Create(UserMessage.QQHallRedeemLv);
        Servers.Forward.Send(pack);
    }
    #endregion

    #region BlueVip
    static public void RedeemBluevipNew()
    {
        NetPacket pack = NetPacket.Create(UserMessage.BlueVipRedeemNew);
        Servers.Forward.Send(pack);
    }

    static public void RedeemBluevipLv()
    {
        NetPacket pack = NetPacket.Create(UserMessage.BlueVipRedeemLv);
        Servers.Forward.Send(pack);
    }

    static public void RedeemBluevipDaily()
    {
        NetPacket pack = NetPacket.Create(UserMessage.BlueVipRedeemDaily);
        Servers.Forward.Send(pack);
    }

    static public void RedeemBluevipDailySuper()
    {
        NetPacket pack = NetPacket.Create(UserMessage.BlueVipRedeemDailySuper);
        Servers.Forward.Send(pack);
    }

    static public void RedeemBluevipDailyYear()
    {
        NetPacket pack = NetPacket.Create(UserMessage.BlueVipRedeemDailyYear);
        Servers.Forward.Send(pack);
    }
    #endregion

    #region Tutorial
    static public void TutorialStep(short step)
	{
        // This is the only request here built with a second argument to NetPacket.Create.
        NetPacket pack = NetPacket.Create(UserMessage.TutorialStep, true);
        pack.Push(step);
        Servers.Forward.Send(pack);
    }
	#endregion

	#region Personal
	static public void Rename(string name)
	{
        NetPacket pack = NetPacket.Create(UserMessage.Rename);
        // The name is written with Encoding.Unicode, as are the company name, description and
        // notice below. Other strings in this class use the default Push overload.
        pack.Push(name, Encoding.Unicode);
        Servers.Forward.Send(pack);
    }
	#endregion
	
	#region For Online Test
	static public void GuideEndStage(short stage)
	{
		NetPacket pack = NetPacket.Create( UserMessage.GuideEndStage );
		pack.Push( stage );
		Servers.Forward.Send( pack );
	}
	
	static public void GuideChooseTank(int tankIndex)
	{
		NetPacket pack = NetPacket.Create(UserMessage.GuideChooseTank);
		pack.Push( tankIndex );
		Servers.Forward.Send( pack );
	}
	#endregion
	
	#region Company
	static public void CompanyGet(int pageNumber, int pageSize)
	{
		NetPacket pack = NetPacket.Create( UserMessage.CompanyGet );
		// The page number goes before the page size, both as ints.
		pack.Push( pageNumber );
		pack.Push( pageSize );
		Servers.Forward.Send( pack );
	}
	
	static public void CompanyGetByName(string name)
	{
		NetPacket pack = NetPacket.Create( UserMessage.CompanyGetByName );
		pack.Push( name );
		Servers.Forward.Send( pack );
	}
	
	static public void CompanyCreate(string companyName, string desc, short icon)
	{
		NetPacket pack = NetPacket.Create( UserMessage.CompanyCreate );
		pack.Push( companyName, Encoding.Unicode );
		pack.Push( desc, Encoding.Unicode );
		// The icon is pushed as a short after the two Unicode strings.
		pack.Push( icon );
		Servers.Forward.Send( pack );
	}
	
	static public void CompanyRequestJoin(int company)
	{
		NetPacket pack = NetPacket.Create( UserMessage.CompanyRequestJoin );
		pack.Push( company );
		Servers.Forward.Send( pack );
	}
	
	static public void CompanyRequestReply(int member, short res)
	{
		NetPacket pack = NetPacket.Create( UserMessage.CompanyRequestReply );
		pack.Push( member );
		// The member ID is an int and the result is a short.
		pack.Push( res );
		Servers.Forward.Send( pack );
	}
	
	static public void CompanyRequestLeave()
	{
		NetPacket pack = NetPacket.Create( UserMessage.CompanyMemberLeave );
		Servers.Forward.Send( pack );
	}
	
	static public void CompanyRequestSetting(bool check, short lv, string intro)
	{
		NetPacket pack = NetPacket.Create( UserMessage.CompanySetting );
		// check goes through Push's bool overload, and intro uses the default string encoding.
		pack.Push( check );
		pack.Push( lv );
		pack.Push( intro );
		Servers.Forward.Send( pack );
	}
	
	static public void CompanyMemberKick(int member)
	{
		NetPacket pack = NetPacket.Create( UserMessage.CompanyMemberKick );
		pack.Push( member );
		Servers.Forward.Send( pack );
	}
	
	static public void CompanyMemberChangePosition(int member, short position)
	{
		NetPacket pack = NetPacket.Create( UserMessage.CompanyMemberChangePosition );
		pack.Push( member );
		// The member is pushed as an int and the position as a short.
		pack.Push( position );
		Servers.Forward.Send( pack );
	}
	
	static public void CompanyModifyNotice(string notice)
	{
		NetPacket pack = NetPacket.Create( UserMessage.CompanyModifyNotice );
		pack.Push( notice, Encoding.Unicode );
		Servers.Forward.Send( pack );
	}
	
	static public void CompanyUpgrade(string confirmStr)
	{
		NetPacket pack = NetPacket.Create( UserMessage.CompanyUpgrade );
        // No arguments are pushed; only the message ID goes out, after confirmation.
        ConfirmSend( confirmStr, pack );
	}
	#endregion
	
	#region Announcement
	static public void AnnouncementSync()
	{
		NetPacket pack = NetPacket.Create( UserMessage.AnnouncementSync );
		Servers.Forward.Send( pack );
	} 
	#endregion
	
	#region Amazon
	static public void AmazonShopBuy(GoodsTable.Data data, string receiptID)
	{
		// For any other publisher this method does nothing.
		if (Defines.Publisher == EPublisher.Amazon)
		{
			UnityEngine.Debug.LogError("AmazonShopBuy");
			NetPacket pack = NetPacket.Create( UserMessage.PurchaseAmazon );
			// The receipt and the goods kind are both sent as ASCII strings, receipt first.
			pack.Push( receiptID, Encoding.ASCII );
			pack.Push( data.mKind.ToString(), Encoding.ASCII );
			Servers.Forward.Send( pack );
		}
	}  
	
	#endregion
	
	#region Pay For
	static public void PayFor(GoodsTable.Data data, int number, short index)
	{
		// Only two publishers are handled; for any other, PayFor does nothing.
		if( Defines.Publisher == EPublisher.QUICKSDK )
		{
            // A zero or negative count returns before any order is built.
            if (number <= 0)
                return;
			
            quicksdk.OrderInfo info = new quicksdk.OrderInfo();
			info.goodsID = data.mKind.ToString();

			string goodsName = Localization2.Get(data.mNameKey);
			// For example, a localized name "X" with mAmount 60 becomes "X60"; an mAmount of 1
			// keeps the plain name.
			if (data.mAmount > 1)
				goodsName = string.Format("{0}{1}", goodsName, data.mAmount.ToString());

			info.goodsName = goodsName;
			info.goodsDesc = Localization2.Get( data.mDescKey );
			info.quantifier = Localization2.Get( data.mQuantifierKey );
			info.price = data.mPrice;
			info.count = number;
			// The total is the unit price times the count: price 6 with number 3 gives 18.
			info.amount = data.mPrice * number;
			// The order ID comes from GameUtility.GetCPOrder, built from the goods and the count.
			info.cpOrderID = GameUtility.GetCPOrder( data, number );
			info.callbackUrl = "http://203.0.113.10/TankWeb/api/delivery.php";
			// The zone ID travels in extrasParams, and the role info is passed with the order to
			// pay.
			info.extrasParams = LocalAccount.Data.mZoneId.ToString();
			quicksdk.QuickSDK.getInstance().pay( info, LocalAccount.GetRoleInfo() );
			
			UnityEngine.Debug.Log( string.Format("QuickSDK.getInstance().pay();\r\n                                        OrderInfo: \r\n                                        goodsID:{0}, goodsName:{1}, goodsDesc:{2}, quantifier:{3}\r\n                                        price:{4}, count:{5}, amount:{6}\r\n                                        cpOrderID:{7}\r\n                                        callbackUrl:{8}", 
                info.goodsID, info.goodsName, info.goodsDesc, info.quantifier, info.price, info.count, info.amount, info.cpOrderID, info.callbackUrl ) );
		}
        else if (Defines.Publisher == EPublisher.QQ_HALL)
        {
            // This opens Defines.RECHARGE_URL in a web window instead of building an SDK order.
            // The URL is filled in with the goods amount, the zone ID and the player's OpenID.
            Environment.Instance.OpenWindowInWebBox(string.Format(Defines.RECHARGE_URL, data.mAmount, LocalAccount.Data.mZoneId, LocalQQHall.Instance.OpenID));
        }
    }
    #endregion
	
	/// <summary>
	/// Either defers the send behind an OK/Cancel notification or sends at once when confirmText is
	/// null. In the deferred case, the packet is bound as data to both the OK and the close
	/// callbacks, so OK sends it and close releases it. The optional callback runs right after an
	/// immediate send, or is added to Notification.eventOK otherwise.
	/// </summary>
	static private void ConfirmSend(string confirmText, NetPacket pack, Delegates.Void callback = null)
	{
        if (confirmText != null)
        {
            Notification.Show( confirmText, Notification.Style.OkCancel );
            // The delegates are created once here and cached in the static fields for all later
            // confirmations.
            if (callbackOK == null)
                callbackOK = new Delegates.Callback1(ConfirmCallback);
            Notification.SetCallbackOK(callbackOK, pack);

            if (callbackCancel == null)
                callbackCancel = new Delegates.Callback1(CancelCallback);
            Notification.SetCallbackClose(callbackCancel, pack);

            if (callback != null)
                Notification.eventOK += callback;
        }
        else
        {
            Servers.Forward.Send(pack);
			if (callback != null)
			{
				callback();
			}
        }

	}
	
	static private void ConfirmCallback(object data)
	{
		// The as cast turns anything that is not a NetPacket into null, which is then ignored.
		NetPacket pack = data as NetPacket;
		if (pack != null)
			Servers.Forward.Send(pack);
	}

	static private void CancelCallback(object data)
	{
		NetPacket pack = data as NetPacket;
		// Release is called on the packet that was never sent.
		if (pack != null)
			pack.Release();
	}

	static public void GetTankMasteryReward(MasteryTable.Data data)
	{
		NetPacket pack = NetPacket.Create( UserMessage.VehicleMasteryGetReward);
		// Only the kind of the mastery entry is sent, and no confirmation is asked.
		pack.Push(data.mKind);
		Servers.Forward.Send(pack);
    }
}
