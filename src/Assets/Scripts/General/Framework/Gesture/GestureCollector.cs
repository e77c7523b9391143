/*
 * Tracks NGUI presses in a static dictionary of Touch2 records keyed by touch id, which Gestures
 * reads each frame. Reading touches creates a main collector that makes itself
 * UICamera.fallThrough in Start, so presses that hit no UI reach it. OnPress adds or removes
 * entries, Update refreshes their position and delta, and clicks raise the static onClick.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Collections.Generic;

public class GestureCollector : MonoBehaviour
{
    private static Delegates.Void mOnClick;
    private bool mMain = false;
    /// <summary>
    /// Ids this component added to the shared mTouches, so disabling it removes only its own
    /// entries and leaves those of other collectors.
    /// </summary>
    private Dictionary<int, Touch2> mOwnTouches = new Dictionary<int, Touch2>();

    public static event Delegates.Void onClick
    {
        // Lock-free add: the compare-exchange is retried until no other thread replaced the
        // delegate between the read and the write; remove works the same way.
        add { Delegates.Void a = mOnClick; Delegates.Void b; do { b = a; a = System.Threading.Interlocked.CompareExchange(ref mOnClick, (Delegates.Void)System.Delegate.Combine(b, value), a); } while (a != b); }
        remove { Delegates.Void a = mOnClick; Delegates.Void b; do { b = a; a = System.Threading.Interlocked.CompareExchange(ref mOnClick, (Delegates.Void)System.Delegate.Remove(b, value), a); } while (a != b); }
    }

    void Start()
    {
        if (mMain)
        {
            UICamera.fallThrough = gameObject;
        }
    }

    void OnDestroy()
    {
        if (mMain)
        {
            UICamera.fallThrough = null;
        }
    }

    void OnDisable()
    {
        foreach (KeyValuePair<int, Touch2> item in mOwnTouches)
        {
            mTouches.Remove(item.Key);
        }
        mOwnTouches.Clear();
    }

    void OnClick()
    {
        if (mOnClick != null)
        {
            mOnClick();
        }
    }

    void Update()
    {
        foreach (KeyValuePair<int, Touch2> item in mOwnTouches)
        {
            UICamera.MouseOrTouch touch = UICamera.GetTouch(item.Key, false);
            Touch2 touch2 = item.Value;

            if (touch != null)
            {
                Vector2 pos = touch2.position;
                touch2.position = touch.pos;
                // Delta is the move since the previous Update; e.g. stored (10, 20) and new (13,
                // 18) give delta (3, -2), and (10, 20) is kept as prevPosition.
                touch2.deltaPosition = touch2.position - pos;
                touch2.prevPosition = pos;
            }
        }
    }

    void OnPress(bool state)
    {
        if (state)
        {
            UICamera.MouseOrTouch touch = UICamera.currentTouch;
            int touchId = UICamera.currentTouchID;
            Touch2 touch2 = new Touch2();
            touch2.fingerId = touchId;
            touch2.position = touch.pos;
            touch2.prevPosition = touch2.position;
            touch2.deltaPosition = Vector2.zero;
            // Dictionary.Add throws if this id is already present, so each press must be matched
            // by a release before the same id is pressed again.
            mOwnTouches.Add(touchId, touch2);
            mTouches.Add(touchId, touch2);
        }
        else
        {
            mOwnTouches.Remove(UICamera.currentTouchID);
            mTouches.Remove(UICamera.currentTouchID);
        }
    }

    private static GestureCollector instance = null;
    private static Dictionary<int, Touch2> mTouches = new Dictionary<int, Touch2>();
    public static Dictionary<int, Touch2> touches
    {
        get
        {
            if (instance == null)
            {
                instance = (new GameObject("_GestureCollector", new System.Type[]{typeof(GestureCollector), typeof(UIEventListener)})).GetComponent<GestureCollector>();
                instance.mMain = true;
            }
            return mTouches;
        }
    }
}
