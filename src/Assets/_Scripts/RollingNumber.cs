/*
 * Animates a displayed whole number counting from one value to another, writing each step to a
 * TexturedNumber and/or UILabel on the same object. Roll sets the range and speed and shows the
 * start value; Update then advances it each frame until the target is reached.
 */
using UnityEngine;

public class RollingNumber : MonoBehaviour
{
	public float maxDuration;

	public float minSpeed;

	public bool bold;

	private TexturedNumber mTexturedNumber;

	private UILabel mLabel;

	private bool mRolling;

	private long mFrom;

	private long mTo;

	private double mCurrent;

	private float mSpeed;

	private void Update()
	{
		if (mRolling)
		{
			mCurrent += mSpeed * RealTime.deltaTime;
			long value = (long)mCurrent;
			// The product drops to zero or below once value reaches or passes mTo. For example,
			// rolling 0 to 100 with value 103 gives 3 * -100, so it snaps to 100 and stops.
			if ((value - mTo) * (mFrom - mTo) <= 0L)
			{
				value = mTo;
				mRolling = false;
			}
			Set(value);
		}
	}

	public void Set(long current)
	{
		// Components are looked up on the first Set, and again only while neither has been found.
		if (!mTexturedNumber && !mLabel)
		{
			mLabel = GetComponent<UILabel>();
			mTexturedNumber = GetComponent<TexturedNumber>();
		}
		if (mTexturedNumber)
		{
			mTexturedNumber.Set((int)current, false, false);
		}
		if (mLabel)
		{
			if (bold)
			{
				mLabel.text = GameUtility.Bold(current.ToString("N0"));
			}
			else
			{
				mLabel.text = current.ToString("N0");
			}
		}
	}

	public void Roll(long from, long to)
	{
		mCurrent = mFrom = from;
		mTo = to;
		// For example, 0 to 100 with maxDuration 2 gives 50 units per second.
		mSpeed = (to - from) / maxDuration;
		if (Mathf.Abs(mSpeed) < minSpeed)
		{
			// Raises slow rolls to minSpeed while keeping their direction.
			mSpeed = minSpeed * Mathf.Sign(mSpeed);
		}
		mRolling = true;
		Set(mFrom);
	}
}
