/*
 * Turns the touches gathered by GestureCollector into Gesture objects once per frame. Update
 * copies the touches and matches existing gestures to them by finger id. Matched gestures are
 * refreshed, gestures whose touch is gone are released, and new gestures are made from the touches
 * left over; then every touch delta is zeroed. New gestures go into both the tracked list and the
 * unassigned list, and callers peek with Grab and take one with Consume.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;

public class Gestures : MonoBehaviour
{
    void Start()
    {
        transform.position = GameUtility.Abyss;
    }

    void Update()
    {
        // A copy, so matched touches can be removed without changing the shared dictionary;
        // whatever remains after matching is new.
        LinkedList<Touch2> li = new LinkedList<Touch2>(GestureCollector.touches.Values);
        UpdateExistingGestures(li);
        CollectNewGestures(li);

        foreach (Touch2 i in GestureCollector.touches.Values)
        {
            i.deltaPosition = Vector2.zero;
        }
    }

    void OnApplicationFocus(bool state)
    {
        if (!state)
        {
            // Losing focus releases and forgets every gesture; touches still held then come back
            // as new gestures on the next Update, since nothing is left to match them.
            foreach (GestureImp i in mGestures)
            {
                i.RaiseGestureRelease();
            }
            mGestures.Clear();
            mUnassignedGestures.Clear();
        }
    }

    public static BetterList<Gesture> GetUnassignedGestures()
    {
        return mUnassignedGestures;
    }

    /// <summary>
    /// Returns the oldest unassigned gesture without removing it, so repeated calls return the same
    /// one until it is consumed.
    /// </summary>
    public static Gesture Grab()
    {
        if (mUnassignedGestures.size > 0)
        {
            return mUnassignedGestures[0];
        }
        return null;
    }

    public static void Consume(Gesture gesture)
    {
        mUnassignedGestures.Remove(gesture);
    }

    public static void ReleaseAll()
    {
        // Unlike focus loss, the gestures stay tracked and keep updating after their release
        // handlers run.
        foreach (GestureImp i in mGestures)
        {
            i.RaiseGestureRelease();
        }
    }

    private void UpdateExistingGestures(LinkedList<Touch2> touches)
    {
        List<GestureImp> li = new List<GestureImp>();

        foreach (GestureImp i in mGestures)
        {
            bool foundMatch = false;
            foreach (Touch2 j in touches)
            {
                if (i.mFingerId == j.fingerId)
                {
                    foundMatch = true;
                    i.mPosition = j.position;
                    i.mDeltaPosition = j.deltaPosition;
                    // Offset sums every delta, so OriginalPosition recovers the start: begin at
                    // (100, 100) and move by (5, 0) twice, and position (110, 100) minus offset
                    // (10, 0) gives (100, 100).
                    i.mOffset += i.mDeltaPosition;
                    // The break right after the removal stops the inner enumeration before it
                    // would see the changed list.
                    touches.Remove(j);
                    break;
                }
            }
            if (!foundMatch)
            {
                li.Add(i);
            }
        }

        // Released in a second pass because mGestures cannot be changed while it is being
        // enumerated.
        foreach (GestureImp i in li)
        {
            i.RaiseGestureRelease();
            mGestures.Remove(i);
            mUnassignedGestures.Remove(i);
        }
    }

    private int CollectNewGestures(LinkedList<Touch2> touches)
    {
        foreach (Touch2 i in touches)
        {
            // Create gesture
            GestureImp gesture = new GestureImp();
            gesture.mPosition = i.position;
            gesture.mDeltaPosition = i.deltaPosition;
            gesture.mFingerId = i.fingerId;
            gesture.mStartTime = RealTime.time;
            mGestures.AddLast(gesture);
            mUnassignedGestures.Add(gesture);
        }

        // Return count
        return touches.Count;
    }

    private class GestureImp : Gesture
    {
        private GestureReleaseHandler mGestureRelease;
        public Vector2 mPosition = new Vector2(0f, 0f);
        public Vector2 mDeltaPosition = new Vector2(0f, 0f);
        public Vector2 mOffset = new Vector2(0f, 0f);
        public int mFingerId = -1;
        public bool mAssigned = false;
        public float mStartTime = 0f;

        public event GestureReleaseHandler GestureRelease
        {
            add { GestureReleaseHandler a = mGestureRelease; GestureReleaseHandler b; do { b = a; a = System.Threading.Interlocked.CompareExchange(ref mGestureRelease, (GestureReleaseHandler)System.Delegate.Combine(b, value), a); } while (a != b); }
            remove { GestureReleaseHandler a = mGestureRelease; GestureReleaseHandler b; do { b = a; a = System.Threading.Interlocked.CompareExchange(ref mGestureRelease, (GestureReleaseHandler)System.Delegate.Remove(b, value), a); } while (a != b); }
        }
        public Vector2 Position { get { return mPosition; } }
        public Vector2 OriginalPosition { get { return mPosition - mOffset; } }
        public Vector2 DeltaPosition { get { return mDeltaPosition; } }
        public Vector2 Offset { get { return mOffset; } }
        public float Duration { get { return RealTime.time - mStartTime; } }

        public void RaiseGestureRelease()
        {
            // The call is skipped when the delegate's Target, which belongs to the last added
            // handler, is null or a destroyed Unity object, for which Equals(null) is true.
            if (mGestureRelease != null && mGestureRelease.Target != null && !mGestureRelease.Target.Equals(null))
            {
                mGestureRelease();
            }
        }

        public void Consume()
        {
            Gestures.Consume(this);
        }
    }

    private static BetterList<Gesture> mUnassignedGestures = new BetterList<Gesture>();
    private static LinkedList<GestureImp> mGestures = new LinkedList<GestureImp>();
}
