/*
 * Stands in for a row that may not have a scene object yet. Data and position are kept here and
 * pushed to the instance only when one exists, and the instance is created from the template the
 * first time the row becomes visible. Reset clears the data and hides the instance but keeps it,
 * so a pooled proxy reuses its object.
 */
using UnityEngine;

public class InviteTargetItemProxy
{
    private InviteTargetItem mTarget;
    private object mData;
    private bool mVisible = false;
    private Vector2 mPos = Vector3.zero;

    /// <summary>
    /// Copied onto the instance only when the instance is created; later assignments do not reach
    /// an existing instance.
    /// </summary>
    public InviteTargetItem.InviteDelegate onItemClick;

    public bool HasInstance
    {
        get
        {
            return null != mTarget;
        }
    }

    public InviteTargetItem Instance
    {
        get
        {
            return mTarget;
        }
    }

    public Vector2 Pos
    {
        get { return mPos; }
        set
        {
            mPos = value;
            if (null != mTarget)
            {
                mTarget.transform.localPosition = mPos;
            }
        }
    }

    public Transform Parent { get; set; }

    public object Data
    {
        get
        {
            return mData;
        }
        set
        {
            mData = value;
            if (null != mTarget)
            {
                mTarget.SetData(mData);
            }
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
                    CreateInstance();
                }
                mTarget.gameObject.SetActive(true);
            }
            else
            {
                // Unity's object test also treats a destroyed instance as absent here.
                if (mTarget)
                {
                    mTarget.gameObject.SetActive(false);
                }
            }
        }
    }

    void CreateInstance()
    {
        if (null == mTarget)
        {
            mTarget = InviteTargetItem.GetNew();
            // Parents the instance without keeping its world position, so Pos is in the parent's
            // local space.
            mTarget.transform.SetParent(Parent, false);
            mTarget.transform.localPosition = Vector3.zero;
            mTarget.onItemClick = onItemClick;
        }
        mTarget.SetData(mData);
        mTarget.transform.localPosition = Pos;
    }

    public void Reset()
    {
        if (null != mTarget)
        {
            mTarget.SetData(null);
        }
        mData = null;
        mPos = Vector3.zero;
        Visible = false;
    }
}
