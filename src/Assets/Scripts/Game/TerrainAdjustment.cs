using UnityEngine;

public class TerrainAdjustment : MonoBehaviour
{
	static private TerrainAdjustment mInstance;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
