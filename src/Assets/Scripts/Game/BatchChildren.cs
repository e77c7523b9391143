/*
 * At start, adds a LoDControl to each direct child that has any Renderer.
 */
using UnityEngine;

public class BatchChildren : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		foreach (Transform t in transform)
		{
			Renderer mr = t.GetComponent<Renderer>();
			if (mr)
			{
				t.gameObject.AddComponent<LoDControl>();
			}
		}
	}
}
