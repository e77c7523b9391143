/*
 * Shows a rank as the sprite "rank_" plus the number and as bold label text; an unassigned widget
 * is skipped.
 */
using UnityEngine;

public class RankIcon : MonoBehaviour
{
	public UISprite icon;
	public UILabel label;

	public void Set(short rank)
	{
		if (icon) icon.spriteName = "rank_" + rank;
		if (label) label.text = GameUtility.Bold(rank.ToString());
	}
}
