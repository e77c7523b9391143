/*
 * Shows widget while AimingController has a lock-on target and hides it otherwise, calling
 * SetActive only when that state changes.
 */
using UnityEngine;

public class LockOnStatus : MonoBehaviour 
{
	public GameObject widget;

	bool mActive;

	void Start() 
	{
		widget.SetActive(false);
	}
	
	void Update() 
	{
		if(!mActive && AimingController.lockon != null)
		{
			mActive = true;
			widget.SetActive(true);
		}
		if(mActive && AimingController.lockon == null)
		{
			mActive = false;
			widget.SetActive(false);
		}	
	}
}
