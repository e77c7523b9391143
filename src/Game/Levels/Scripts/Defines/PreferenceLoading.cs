/*
 * Empty MonoBehaviour whose constructor and Start both have empty bodies.
 */
using UnityEngine;

public class PreferenceLoading : MonoBehaviour
{
	public PreferenceLoading ()
	{
	}
    void Start ()
	{
	}
}
