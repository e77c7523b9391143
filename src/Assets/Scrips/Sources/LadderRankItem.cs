/*
 * Fills one leaderboard row from a LeaderBoardEntry, both as a pooled scroll row and as the local
 * player's row. Rows are cloned by GetNew from a shared template, which SetTemplate must set
 * first.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using Parameters;

public class LadderRankItem : ScrollItem
{
	public UISprite 			rankBg			;
	public LadderRankIconMini 	rankIcon	;
	public UILabel 				rank		;
	public UISprite				rank2		;
	public UILabel 				name		;
	public UILabel 				level		;
	public UISprite				avatar		;
	public UISprite				bluevipIcon;

	static GameObject mTemplate;
	
	public static void SetTemplate(GameObject _template)
	{
		mTemplate = _template;
	}
	
	public static LadderRankItem GetNew()
	{
		GameObject go = (GameObject)GameObject.Instantiate(mTemplate);
		return go.GetComponent<LadderRankItem>();
	}
	
	public override void SetData(object _data)
	{
		SetData(_data as LeaderBoardEntry);
	}
	
	public void SetData(LeaderBoardEntry _data){

		if (rankBg != null)
		{
			// Ranks 1 to 3 get their own background and rank sprite; every other rank uses the
			// plain background and a text rank.
			if (_data.mRank >= 1 && _data.mRank <= 3)
			{
				rankBg.spriteName = "ladder_rank_bg_" + _data.mRank;
			}
			else
			{
				rankBg.spriteName = "ladder_rank_bg_0";
			}
		}

		// mScore packs three fields: the bits from 2 up are the points, bit 1 is rounddown and bit
		// 0 is grand. A score of 30 decodes to point 7, rounddown true and grand false.
		int point = _data.mScore >> 2;
		bool rounddown = ((_data.mScore >> 1) & 1) > 0;
		bool granded   = ((_data.mScore >> 0) & 1) > 0;
		rankIcon.SetPoint(point, rounddown, granded);

		if (_data.mRank >= 1 && _data.mRank <= 3)
		{
			rank.gameObject.SetActive(false);
			
			rank2.gameObject.SetActive(true);
			rank2.spriteName = "ladder_rank_" + _data.mRank;
		}
		else
		{
			rank.gameObject.SetActive(true);
			
			rank2.gameObject.SetActive(false);
			
			// Rank 0 marks an unranked player and shows a localized label in a smaller font.
			if (_data.mRank != 0)
			{
				rank.text = GameUtility.Bold(_data.mRank.ToString());
				rank.fontSize = 75;
			}
			else
			{
				rank.text = Localization2.GetBold("ladder_rank_range_3");
				rank.fontSize = 45;
			}
		}

		name.text = GameUtility.Bold(_data.mName);

		level.text = GameUtility.Bold("Lv." + _data.mLevel);

		avatar.spriteName = _data.mAvatar.ToString();

		bluevipIcon.spriteName = GameUtility.GetBlueVipSprite(_data.mBlueVip);

		if (_data.mBlueVip.IsVipValid() == true)
		{
			bluevipIcon.MakePixelPerfect ();
		}
		else
		{
			// Zero width collapses the icon when the VIP status is not valid.
			bluevipIcon.width = 0 ;
		}
	}
}
