/*
 * Empty MonoBehaviour: its constructor, Start and Update do nothing.
 */
using UnityEngine;

public class RP3RewardItem1 : MonoBehaviour
{
	public RP3RewardItem1 ()
	{
	}
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
}
