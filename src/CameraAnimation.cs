/*
 * Plays one of four camera shake clips on request. Static Fire and Hit store a clip name chosen by
 * CameraController.firstPerson, and the next Update of an instance consumes it. That Update mutes
 * and rewinds every shake state, then enables the chosen clip at full weight.
 */
using UnityEngine;

public class CameraAnimation : MonoBehaviour
{
	private static string mAnimationToPlay;

	private Animation mAnimation;

	private void Start()
	{
		mAnimation = GetComponent<Animation>();
	}

	private void Update()
	{
		if (mAnimationToPlay != null)
		{
			// The requested clip is one of these four, so it is rewound here too and a repeated
			// request replays it from the start.
			mAnimation["shake_1"].weight = 0f;
			mAnimation["shake_1"].enabled = false;
			mAnimation["shake_1"].time = 0f;
			mAnimation["shake_2"].weight = 0f;
			mAnimation["shake_2"].enabled = false;
			mAnimation["shake_2"].time = 0f;
			mAnimation["shake_3"].weight = 0f;
			mAnimation["shake_3"].enabled = false;
			mAnimation["shake_3"].time = 0f;
			mAnimation["shake_4"].weight = 0f;
			mAnimation["shake_4"].enabled = false;
			mAnimation["shake_4"].time = 0f;
			mAnimation[mAnimationToPlay].weight = 1f;
			mAnimation[mAnimationToPlay].enabled = true;
			mAnimationToPlay = null;
		}
	}

	public static void Hit()
	{
		if (CameraController.firstPerson)
		{
			mAnimationToPlay = "shake_2";
		}
		else
		{
			mAnimationToPlay = "shake_4";
		}
	}

	public static void Fire()
	{
		if (CameraController.firstPerson)
		{
			mAnimationToPlay = "shake_1";
		}
		else
		{
			mAnimationToPlay = "shake_3";
		}
	}
}
