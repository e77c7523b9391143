/*
 * An empty MonoBehaviour whose Start and Update have no bodies, so attaching it does nothing.
 */
using UnityEngine;

public class GearRandomAugument : MonoBehaviour 
{
	void Start () {
	
	}
	
	void Update () {
	
	}
}
