/*
 * Publishes this GameObject through a static handle, which is cleared again when the object is
 * destroyed.
 */
using UnityEngine;

public class LockingHUD : MonoBehaviour 
{
	private static GameObject mInstance;

	public static GameObject instance { get { return mInstance; } }

	void Awake()
	{
		mInstance = gameObject;
	}

	void OnDestroy()
	{
		mInstance = null;
	}
}
