/*
 * Exposes the most recently awakened instance's GameObject statically, cleared on destroy.
 */
using UnityEngine;

public class GameHelperButtons : MonoBehaviour
{
	static GameObject mInstance;

	public static GameObject instance
	{
		get { return mInstance; }
	}

	void Awake ()
	{
		mInstance = gameObject;
	}

	void OnDestroy ()
	{
		mInstance = null;
	}
}
