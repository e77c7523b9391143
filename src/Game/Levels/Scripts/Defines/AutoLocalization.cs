/*
 * Empty MonoBehaviour: its constructor and Start method do nothing.
 */
using UnityEngine;

public class AutoLocalization : MonoBehaviour
{
	public AutoLocalization ()
	{
	}
    void Start ()
	{
	}
}
