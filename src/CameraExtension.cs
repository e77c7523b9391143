/*
 * Each toggle advances to the next distances entry, wrapping to the first, and applies it as the
 * camera distance; the first toggle uses entry 1.
 */
using UnityEngine;

public class CameraExtension : MonoBehaviour 
{
	public CameraController	controller;
	public float[]		distances;
	
	int index = 0;
	
	public void OnToggle()
	{
		++index;
		if (index >= distances.Length)
		{
			index = 0;
		}
		controller.CameraDistance = distances[index];
	}
}
