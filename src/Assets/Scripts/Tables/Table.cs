/*
 * Base class for every data table: each subclass names a text asset and parses it in Load. LoadAll
 * registers one instance of each table, fetches each asset from the "tables" bundle through ABM
 * and passes its text to that table's Load. Subclasses keep their parsed rows in static fields.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Table
{
	/// <summary>
	/// Tokens split on spaces and tabs. With RemoveEmptyEntries, a run of either counts as a single
	/// gap.
	/// </summary>
	public static char[] Separator = new char[] {' ', '\t'};

	protected abstract string assetname { get; }
	public abstract void Load(string text);

	private static List<Table> mList = new List<Table>();
	
	private static void AddAll()
	{
		mList.Add(new TankTable());
		mList.Add(new ExteriorTable());
		mList.Add(new CrewTable());
		mList.Add(new CrewSetTable());
		mList.Add(new CrewFusionTable());
		mList.Add(new MapTable());
		mList.Add(new RewardTable());
		mList.Add(new RankTable());
		mList.Add(new QuestTable());
		mList.Add(new AmmoTable());
		mList.Add(new StaffTable());
		mList.Add(new StaffRandomTypeTable());
		mList.Add(new StaffRandomAugmentTable());
		mList.Add(new VIPTable());
		mList.Add(new SubweaponTable());
		mList.Add(new LadderTable());
		mList.Add(new LeaderboardRewardTable());

		mList.Add(new ShopTable());
		mList.Add(new GoodsTable());
		mList.Add(new StoreGoodsTable());
		mList.Add(new SkilltreeTable());
		mList.Add(new SkillTable());
		mList.Add(new AppearanceTable());
		
		mList.Add(new TankLevelTable());
		mList.Add(new TankPhaseTable());
		mList.Add(new TankUpgradeTable());
		mList.Add(new TankReinforceTable());
		mList.Add(new StaffUpgradeTable());
		mList.Add(new UserUpgradeTable());
		mList.Add(new BotName());
		mList.Add(new Censorship());
		mList.Add(new GuideTable());
		mList.Add(new HandbookTable());
		mList.Add(new UserNameTable());
		mList.Add(new MasteryTable());
		mList.Add(new CompanyTable());
		mList.Add(new WPStoreTable());
		mList.Add(new WPStoreExchangeTable());
		mList.Add(new TankHandbookTable());
		mList.Add(new ChestTable());
	}
	
	public static void LoadAll()
	{
		// Set before any Load runs, so float, double and long parsing use the invariant culture
		// and read "1.5" the same way on every device.
		System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		// AddAll appends to mList, so calling LoadAll a second time without ClearAll in between
		// registers and loads each table twice.
		AddAll();
		
		for (int iter = 0; iter < mList.Count; ++iter)
		{
			TextAsset textAsset = ABM.Load<TextAsset>("tables", mList[iter].assetname);
			// When an asset is missing, that table's Load is skipped and its static data stays as
			// it was.
			if (textAsset != null)
				mList[iter].Load(textAsset.text);
		}
	}
	
	public static void ClearAll()
	{
		// Only empties the registry; each table's static data stays until its next Load.
		mList.Clear();
	}
}
