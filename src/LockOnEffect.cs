/*
 * Defines a component whose Update and StartLockOn methods both have empty bodies.
 */
using UnityEngine;

public class LockOnEffect : MonoBehaviour
{
	private void Update()
	{
	}

	private void StartLockOn()
	{
	}
}
