/*
 * Spins the object about axis at speed degrees per second. Each frame it overwrites the local
 * rotation with one built from the accumulated angle.
 */
using UnityEngine;

public class ConstantRotation : MonoBehaviour {
    public Vector3 axis;
    public float speed;

    void Update() {
        mAngle += RealTime.deltaTime * speed;

        mRotation = Quaternion.AngleAxis(mAngle, axis);
        transform.localRotation = mRotation;
    }

    // private

    private float mAngle;
    private Quaternion mRotation = Quaternion.identity;
}
