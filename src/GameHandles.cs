/*
 * Keeps a static list of UI objects tagged with a depth value, so that groups can be hidden or
 * shown by depth, or all hidden at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameHandles : MonoBehaviour
{
	static List<KeyValuePair<int, GameObject>> mInstances = new List<KeyValuePair<int, GameObject>>();

	public int depth;
	public bool hidden;

	void Awake()
	{
		// Registered even when hidden, so Show can reveal it later.
		mInstances.Add(new KeyValuePair<int, GameObject>(depth, gameObject));

		if (hidden)
		{
			gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		// Removes only the first entry for this object.
		for (int i = 0; i < mInstances.Count; ++i)
			if (mInstances[i].Value == gameObject)
			{
				mInstances.RemoveAt(i);
				break;
			}
	}

	public static void HideAll()
	{
		foreach (KeyValuePair<int, GameObject> instance in mInstances)
		{
            instance.Value.SetActive(false);
		}
	}

	public static void Hide (int layer)
	{
		foreach (KeyValuePair<int, GameObject> instance in mInstances)
		{
			if (instance.Key == layer)
			{
				instance.Value.SetActive(false);
			}
		}
	}
	
	public static void Show (int layer)
	{
		foreach (KeyValuePair<int, GameObject> instance in mInstances)
		{
			if (instance.Key == layer)
			{
				instance.Value.SetActive(true);
			}
		}
	}
}
