/*
 * Keeps the object unrotated in world space every frame, cancelling any rotation inherited from
 * its parents.
 */
using UnityEngine;

public class StayGlobalRotation : MonoBehaviour {
    private Transform mPose;

    private void Start() {
        mPose = transform;
    }

    private void Update() {
        mPose.rotation = Quaternion.identity;
    }
}
