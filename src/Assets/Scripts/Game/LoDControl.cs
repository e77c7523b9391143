/*
 * Each frame, turns its Renderer off once it is more than about 173 units from the main camera
 * (√30000), and back on when it is nearer.
 */
using UnityEngine;

public class LoDControl : MonoBehaviour
{
	private const float PopinDistanceSq = 30000f;

	private Camera mMainCamera;
	private Renderer mRenderer;

	// Use this for initialization
	void Start ()
	{
		mMainCamera = Camera.main;
		mRenderer = GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Skipped entirely when there was no main camera at Start; mRenderer is assumed to exist.
		if (mMainCamera)
		{
			Vector3 delta = transform.position - mMainCamera.transform.position;
			if (mRenderer.enabled)
			{
				if (delta.sqrMagnitude > PopinDistanceSq)
				{
					mRenderer.enabled = false;
				}
			}
			else
			{
				if (delta.sqrMagnitude < PopinDistanceSq)
				{
					mRenderer.enabled = true;
				}
			}
		}
	}
}
