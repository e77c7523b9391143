/*
 * Stands in for a mail row so a long list creates scene objects only for rows that have been
 * shown. It holds data, position, parent and click handler, creates its MailItem lazily the first
 * time Visible is set true, then moves, refreshes or hides that instance. Reset clears it for
 * reuse from a pool.
 */
using UnityEngine;

public class MailItemProxy
{
	private MailItem mTarget;

	private DataStructure.Mail mData;

	private MailItem.MailDelegate mOnItemClick;

	private Transform mParent;

	private bool mVisible;

	private Vector2 mPos;

	public bool HasInstance => null != mTarget;

	public MailItem Instance => mTarget;

	public Vector2 Position
	{
		get
		{
			return mPos;
		}
		set
		{
			mPos = value;
		}
	}

	public MailItem.MailDelegate onItemClick
	{
		get
		{
			return mOnItemClick;
		}
		set
		{
			mOnItemClick = value;
		}
	}

	public Transform Parent
	{
		get
		{
			return mParent;
		}
		set
		{
			mParent = value;
		}
	}

	public DataStructure.Mail Data
	{
		get
		{
			return mData;
		}
		set
		{
			mData = value;
		}
	}

	public bool Visible
	{
		get
		{
			return mVisible;
		}
		set
		{
			mVisible = value;
			if (mVisible)
			{
				if (null == mTarget)
				{
					// The first show builds the instance from the stored state.
					CreateInstance();
				}
				else
				{
					mTarget.SetData(mData);
				}
				mTarget.gameObject.SetActive(value: true);
			}
			else if ((bool)mTarget)
			{
				mTarget.gameObject.SetActive(value: false);
			}
		}
	}

	private void CreateInstance()
	{
		if (null == mTarget)
		{
			mTarget = MailItem.GetNew();
			mTarget.transform.SetParent(mParent, worldPositionStays: false);
			mTarget.transform.localPosition = Vector3.zero;
			// The handler is copied only here, so setting onItemClick later does not reach an
			// existing instance.
			mTarget.onItemClick = mOnItemClick;
		}
		mTarget.SetData(mData);
		mTarget.transform.localPosition = mPos;
	}

	public void LocateTo(Vector2 pos, bool transition, EventDelegate.Callback onFinish = null)
	{
		// Stored even without an instance, so a later CreateInstance places the row at this
		// position.
		mPos = pos;
		if (!mTarget)
		{
			return;
		}
		if (transition)
		{
			// Tweens over 0.2 s; onFinish is attached only in this branch, so it never runs for an
			// instant move.
			TweenPosition tweenPosition = TweenPosition.Begin(mTarget.gameObject, 0.2f, mPos, false);
			if (onFinish != null)
			{
				tweenPosition.SetOnFinished(onFinish);
			}
		}
		else
		{
			mTarget.transform.localPosition = new Vector3(pos.x, pos.y, 0f);
		}
	}

	public void FadeOut()
	{
		// Slides the row 2048 units left and deactivates it when the tween ends; without an
		// instance only the stored position changes.
		LocateTo(new Vector2(mPos.x - 2048f, mPos.y), transition: true, delegate
		{
			mTarget.gameObject.SetActive(value: false);
		});
	}

	public void Reset()
	{
		if (null != mTarget)
		{
			mTarget.SetData(null);
			mTarget.gameObject.SetActive(value: false);
		}
		mData = null;
		mPos = Vector3.zero;
		Visible = false;
	}
}
