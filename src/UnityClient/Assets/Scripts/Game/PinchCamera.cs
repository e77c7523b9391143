/*
 * Turns a two-finger pinch into a camera distance kept in value. Update takes the first two
 * entries of GestureCollector.touches. When a pinch begins, it records the finger span and the
 * current distance, and a zero distance is first seeded from CameraController or minDistance.
 * Later frames scale that distance by start span over current span, so spreading the fingers gives
 * a smaller value. Set replaces the distance and ends the pinch in progress.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Two-finger pinch that scales the camera distance (spread = closer).
/// </summary>
public class PinchCamera : MonoBehaviour {
    public float minDistance = 1.0f;
    public float maxDistance = CameraController.MaxDistance;

    float mValue;
    bool mPinching;
    float mStartSpan;
    float mStartValue;

    public float value {
        get { return mValue; }
    }

    public bool Pinching() {
        return enabled && mPinching;
    }

    public void Set(float distance) {
        mValue = Clamp(distance);
        mPinching = false;
    }

    float Clamp(float distance) {
        float sign = distance < 0.0f ? -1.0f : 1.0f;
        return sign * Mathf.Clamp(Mathf.Abs(distance), minDistance, maxDistance);
    }

    void OnDisable() {
        mPinching = false;
    }

    void Update() {
        Touch2 a = null, b = null;
        foreach (KeyValuePair<int, Touch2> item in GestureCollector.touches) {
            if (a == null) a = item.Value;
            else if (b == null) b = item.Value;
        }
        if (b == null) {
            mPinching = false;
            return;
        }

        float span = Vector2.Distance(a.position, b.position);
        if (!mPinching) {
            if (mValue == 0.0f) {
                CameraController controller = GetComponent<CameraController>();
                mValue = controller != null ? controller.CameraDistance : minDistance;
            }
            mPinching = true;
            mStartSpan = Mathf.Max(span, 1.0f);
            mStartValue = mValue;
        } else if (span >= 1.0f) {
            // Example: a distance of 10 at a start span of 200 and a span of 400 now gives
            // 10*200/400 = 5, which is then clamped.
            mValue = Clamp(mStartValue * mStartSpan / span);
        }
    }
}
