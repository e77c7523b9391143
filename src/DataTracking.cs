/*
 * Calls End when the component is destroyed or the application pauses; End, Begin and Update have
 * empty bodies.
 */
using UnityEngine;
using DataStructure;

public class DataTracking : MonoBehaviour
{
	protected void Update()
	{
	}

	protected void OnDestroy()
	{
		End();
	}

	protected void OnApplicationPause( bool paused )
	{
		if (paused)
			End();
	}

	void Begin( Account accountData )
	{
	}

	void End()
	{
	}
}
