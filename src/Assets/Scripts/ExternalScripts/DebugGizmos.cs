/*
 * Collects rays from any caller and draws them once in the next gizmo pass, then clears them, so a
 * ray must be added again every frame to stay visible. The hidden host object is created on first
 * use, and it is recreated if it has been destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugGizmos : MonoBehaviour {
    public static void DrawRay(Ray ray) {
        instance.mRays.Add(ray);
    }

    // private

    private static DebugGizmos instance {
        get {
            if (!mInstance) {
                GameObject go = new GameObject("_DebugGizmos", typeof(DebugGizmos));
                go.hideFlags = HideFlags.HideAndDontSave;

                mInstance = go.GetComponent<DebugGizmos>();
            }

            return mInstance;
        }
    }

    private static DebugGizmos mInstance;

    private List<Ray> mRays = new List<Ray>();

    private void OnDrawGizmos() {
        foreach (Ray ray in mRays) {
            Gizmos.DrawRay(ray);
        }
        mRays.Clear();
    }
}
