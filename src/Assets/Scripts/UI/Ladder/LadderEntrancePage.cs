/*
 * Entrance page whose return button closes the whole ladder panel instead of stepping back.
 */
using UnityEngine;

public class LadderEntrancePage : LadderPage
{	
	#region Monobehaviour
	protected override void OnActive () 
	{
		base.OnActive ();
	}
	protected override void OnDeactive ()
	{
		base.OnDeactive ();
	}
	#endregion

	#region API
	public override void OnButtonReturn ()
	{
		LadderPanel.Instance.Return ();
	}
	#endregion
}
