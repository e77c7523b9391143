/*
 * Flips a card between a front and a back object. Flip tweens this object's x scale to plus or
 * minus its y scale with OscillateScale. While the tween runs, Update activates whichever side
 * matches the sign of x. Start mirrors the back's x scale so the back is not drawn reversed when
 * the parent's x is negative.
 */
using UnityEngine;

public class UIFlipper : MonoBehaviour
{
	public GameObject front;
	public GameObject back;
	
	OscillateScale	mOscillator;
	bool			mFrontFacing = true;
	
	public bool frontfacing { get { return mFrontFacing; } }
	
	void Start ()
	{
		if (back != null)
		{
			Vector3 sc = back.transform.localScale;
			sc.x = -sc.x;
			back.transform.localScale = sc;	
		}
	}
	
	void OnDisable ()
	{
		if (mOscillator)
		{
			// The tween is ended and Update runs once more, so the side matching the final scale
			// is left active.
			mOscillator.End(true);
			Update();
			mOscillator = null;
		}
	}
	
	void Update ()
	{
		if (mOscillator)
		{
			float x = transform.localScale.x;
			
			if ((x < 0.0f) && front.activeSelf)
			{
				front.SetActive(false);
				back.SetActive(true);
			}
			
			if ((x > 0.0f) && back.activeSelf)
			{
				front.SetActive(true);
				back.SetActive(false);
			}
			
			// Side checks stop once the tween finishes.
			if (!mOscillator.playing) mOscillator = null;
		}
	}
	
	public void Flip()
	{
		mFrontFacing = !mFrontFacing;
		
		Vector3 v = transform.localScale;

		// The y scale sets the target size, so x goes to -y when showing the back and to y when
		// showing the front.
		v.x = !mFrontFacing ? -v.y : v.y;
		mOscillator = OscillateScale.Begin(gameObject, v, Vector3.zero);
	}
	
	public GameObject current { get { return mFrontFacing ? front : back; } }
}
