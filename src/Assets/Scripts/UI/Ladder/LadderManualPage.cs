/*
 * A ladder page that adds nothing to the base page behaviour.
 */
using UnityEngine;

public class LadderManualPage : LadderPage 
{	
	#region Monobehaviour
	protected override void OnActive ()
	{
		base.OnActive();
	}
	#endregion
}
