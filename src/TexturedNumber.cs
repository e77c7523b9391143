/*
 * Shows an integer using one sprite per digit, with digits[0] as the least significant. Set writes
 * the digits upward from index 0, adds a "negative" sprite if needed, then pads with "0" sprites
 * or hides the unused ones. When animated, Update grows each active digit in turn, from the
 * highest index down, from lowerScale to higherScale of the atlas sprite size, snapping each one
 * back to full size before moving on.
 */
using UnityEngine;

public class TexturedNumber : MonoBehaviour
{
	// Number sprites should contain textures for each digit and a negative indicator
	public UISprite[] digits;
	
	public float animateInterval;
	public float lowerScale;
	public float higherScale;

	float mTimer;
	
	bool mAnimating;
	int mAnimationAt;
	
	int mDefaultWidth, mDefaultHeight;

	void Update()
	{
		if (mAnimating)
		{
			// All digits are done once the index drops below zero.
			if (mAnimationAt < 0)
			{
				mAnimating = false;
				return;
			}
			
			mTimer += Time.deltaTime;
			
			if (mTimer > animateInterval)
			{
				// When the interval ends, the digit is restored to its default size and the next
				// lower digit starts.
				digits[mAnimationAt].width = mDefaultWidth;
				digits[mAnimationAt].height = mDefaultHeight;
				
				mTimer = 0.0f;
				mAnimationAt--;
			}
			else
			{
				float ratio = mTimer / animateInterval;
				// This is a linear interpolation: with lowerScale 0.5, higherScale 1.5 and ratio
				// 0.5, the scale is 1.0.
				float scale = (higherScale - lowerScale) * ratio + lowerScale;
				
				int width = (int)(scale * mDefaultWidth);
				int height = (int)(scale * mDefaultHeight);

				digits[mAnimationAt].width = width;
				digits[mAnimationAt].height = height;
			}
		}	
	}

	void PrepareAnimation()
	{
		mAnimating = true;
		mTimer = 0;
		
		// The animation starts at the highest active sprite and skips hidden ones.
		mAnimationAt = digits.Length - 1;
		
		while (mAnimationAt >= 0 && !digits[mAnimationAt].gameObject.activeSelf) mAnimationAt--;
		
		// The size comes from digits[0]'s atlas sprite only, so every digit shares it.
		mDefaultWidth = digits[0].GetAtlasSprite().width;
		mDefaultHeight = digits[0].GetAtlasSprite().height;

		for (int i = 0; i < digits.Length; i++)
		{
			// Every digit shrinks to 2x2 first, so digits not yet animated wait at that size.
			digits[i].width = 2;
			digits[i].height = 2;
		}
	}
	
	public void Set(int number, bool leadingZeros = false, bool animated = false)
	{
		bool negative = (number < 0);
		if (negative) number = -number;
		
		int curdigit = 0;
		// The loop runs at least once, so 0 shows a single "0". Digits beyond digits.Length are
		// dropped. Example: -42 with four sprites gives "2", "4", "negative", then "0" or hidden.
		for (; (number > 0 || curdigit == 0) && curdigit < digits.Length; curdigit++)
		{
			int digit = number % 10;
			number = number / 10;
			digits[curdigit].gameObject.SetActive(true);
			digits[curdigit].spriteName = digit.ToString();
		}
		
		if (negative && curdigit < digits.Length)
		{
			digits[curdigit].gameObject.SetActive(true);
			digits[curdigit].spriteName = "negative";
			curdigit++;
		}
		
		if (leadingZeros)
		{
			for (; curdigit < digits.Length; curdigit++)
			{
				digits[curdigit].gameObject.SetActive(true);
				digits[curdigit].spriteName = "0";
			}
		}
		else
		{
			for (; curdigit < digits.Length; curdigit++) digits[curdigit].gameObject.SetActive(false);
		}
		
		if (animated) PrepareAnimation();
		else mAnimating = false;
	}
}
