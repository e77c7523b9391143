/*
 * Fills the season bonus rows once on start: seven segment rows from the ladder table and
 * standing-range rows from the leaderboard reward table, each with two rewards.
 */
using UnityEngine;

public class LadderRankBonusPage : MonoBehaviour 
{
	public LadderRankBonusItem[] levelBonus =	new LadderRankBonusItem[7];
	public LadderRankBonusItem[] rankBonus =	new LadderRankBonusItem[6];
	
	void Start () 
	{
		for (int i = 0; i < 7; ++i) 
		{
			LadderTable.Data data = LadderTable.GetBySegment (i+1);
			// A missing segment, or one without exactly two season rewards, leaves its row as it
			// was.
			if (null == data || data.mSeasonRewards.Count != 2)
				continue;

			string segment = Localization2.GetBold ("ladder_segment_" + data.mSegment);
			
			levelBonus[i].SetData (segment, data.mSeasonRewards[0], data.mSeasonRewards[1]);
		}

		var all = LeaderboardRewardTable.GetAll ();
		int index = 0;
		foreach (var item in all) {
			string t;
			// A minimum of 0 uses a fixed label, equal bounds show one standing such as 1, and
			// otherwise the range is shown, such as 4 to 10.
			if (item.mMinStanding == 0)
			{
				t = Localization2.GetBold("ladder_rank_range_3");
			}
			else if(item.mMinStanding == item.mMaxStanding)
			{
				t = string.Format( Localization2.GetBold("ladder_rank_range_1"), item.mMinStanding);

			}else
			{
				t = string.Format (Localization2.GetBold ("ladder_rank_range_2"), item.mMinStanding, item.mMaxStanding);
			}

			if( item.mRewards.Count == 2 ) 
			{				
				rankBonus[index].SetData(t, item.mRewards[0], item.mRewards[1]);
			}

			// The row index advances even when a row is skipped for not having two rewards, and
			// filling stops once the rows run out.
			++index;
			if( index >= rankBonus.Length )
				break;
		}
	}

}
