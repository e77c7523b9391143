/*
 * Component with empty Start and Update; it does nothing.
 */
using UnityEngine;

public class AmmoSwitch : MonoBehaviour 
{
	void Start () 
	{
	}
	
	void Update () 
	{
	}
}
