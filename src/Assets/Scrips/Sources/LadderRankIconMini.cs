/*
 * Shows a compact rank badge: the segment icon, a grade below level 20, the localized name and an
 * optional star count. SetLevel draws it from a level number. SetPoint finds the level from
 * points, and for a grand entry at level 20 it shows level 21's icon and name.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Parameters;

public class LadderRankIconMini : MonoBehaviour
{
	public UISprite Icon	;
	public UISprite Grade	;
	public UILabel RankName	;
	public UILabel StarNum  ;
	
	public void SetLevel(short level)
	{
		var _data = LadderTable.Get(level);

		Icon.spriteName = "segment_" + _data.mSegment;

		if (_data.mLevel < 20)
		{
			Grade.gameObject.SetActive(true);
			Grade.spriteName = _data.mGrade.ToString();
		}
		else
		{
			Grade.gameObject.SetActive(false);
		}

		RankName.text = Localization2.GetBold(_data.mNameKey);
	}
	
	public void SetPoint(int point, bool rounddown, bool grand)
	{
		LadderTable.Data data = LadderTable.GetWithPoints(point, rounddown);

		if (data.mLevel < 20)
		{
			Grade.gameObject.SetActive(true);
			Grade.spriteName = data.mGrade.ToString();
		}
		else
		{
			Grade.gameObject.SetActive(false);
		}

		if (grand && data.mLevel == 20)
		{
			var ladderData = LadderTable.Get(21);
			RankName.text = Localization2.GetBold(ladderData.mNameKey);
			Icon.spriteName = "segment_" + ladderData.mSegment;
		}
		else
		{
			RankName.text = Localization2.GetBold(data.mNameKey);
			Icon.spriteName = "segment_" + data.mSegment;
		}
		
		// StarNum is optional. A point total of 23 over a requirement of 20 reads "X 3".
		if (StarNum != null)
		{
			int numStar = point - data.mRequirement;
			StarNum.text = "X " + numStar;
		}
	}
}
