/*
 * Moves its GameObject through a list of transforms in order, speeding up as it goes. Begin adds
 * or reuses the component and restarts the chain. Each Update steps toward the current knot and
 * advances when the step reaches it, optionally spawning a hit effect from the effects bundle at
 * that knot. After the last knot it stops and, if requested, destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChainedMovement : MonoBehaviour {
    private List<Transform> mKnots;
    private int mNext;
    private Transform mPose;
    private Vector3 mStartPosition;
    private bool mDestroyOnEnd;

    private float mPull = 1.0f;
    private float mSpeed = 100.0f;

    private string mHitEffect = string.Empty;

    public static ChainedMovement Begin(GameObject go, List<Transform> knots, float pull) {
        ChainedMovement movement = NGUITools.AddMissingComponent<ChainedMovement>(go);
        movement.Setup(knots, pull);

        return movement;
    }

    private void Update() {
        if (mKnots != null && mNext < mKnots.Count) {
            // Speed starts at 100 units per second and grows by mPull every second. Setup does not
            // reset it, so a reused component keeps its accumulated speed.
            mSpeed += mPull * Time.deltaTime;

            bool reached = true;
            Vector3 src = mPose.position;

            Transform knot = mKnots[mNext];
            // A missing or destroyed knot counts as reached and is skipped.
            if (knot != null && !knot.Equals(null)) {
                Vector3 dst = mKnots[mNext].position;
                Vector3 result = Vector3.MoveTowards(src, dst, mSpeed * Time.deltaTime);

                // over dst
                if (Vector3.Dot(dst - src, dst - result) > 0.1f) {
                    reached = false;
                }
                else if (!string.IsNullOrEmpty(mHitEffect)) {
                    GameObject go = ABM.Load<GameObject>("effects", mHitEffect);
                    if (go) {
                        GameObject inst = GameObject.Instantiate(go) as GameObject;
                        inst.transform.position = dst;

                        GameObject.Destroy(inst, 1.0f);
                    }
                }

                mPose.position = result;
            }

            if (reached) {
                mNext++;

                mStartPosition = mPose.position;

                if (mNext >= mKnots.Count) {
                    mKnots = null;

                    if (mDestroyOnEnd) {
                        GameObject.Destroy(gameObject);
                    }
                }
            }
        }
    }

    private void Setup(List<Transform> knots, float pull) {
        mKnots = knots;
        mNext = 0;
        mPull = pull;

        mPose = transform;
        mStartPosition = mPose.position;
    }

    public void SetDestroyOnEnd(bool set) {
        mDestroyOnEnd = set;
    }

    public void SetHitEffect(string effectName) {
        mHitEffect = effectName;
    }
}
