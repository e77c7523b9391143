/*
 * Declares label slots for a top name, ranges and names; Start and OnActive only defer to
 * LadderPage.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using Dark;
using Parameters;

public class LadderSummaryPage : LadderPage 
{
	public UILabel		generalOfArmy;
	public UILabel[]	rangeList = new UILabel[0];
	public UILabel[]	nameList = new UILabel[0];

	protected override void Start()
	{
		base.Start();
	}
	
	protected override void OnActive()
	{
		base.OnActive();
	}
}
