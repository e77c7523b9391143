/*
 * Holds every enabled magnet in one static list and sums their pull on a particle position.
 * UIParticles calls GetForce once per live particle per frame, passing its layer, a mass factor
 * and its position. The force points from the particle to the magnet's localPosition on the axes
 * that are switched on.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIParticleMagnet : MonoBehaviour {
    /// <summary>
    /// Shared by all magnets: OnEnable adds and OnDisable removes, so GetForce only sees enabled
    /// ones.
    /// </summary>
    static List<UIParticleMagnet> mList = new List<UIParticleMagnet>();
	public bool xAxis = true;
    public bool yAxis = true;
    public bool zAxis = true;
    public float power = 1;
    public bool inverseDistance;

    Transform mPose;
    int mMask;

    public int mask {
        get {
            return mMask;
        }
        set {
            mMask = value;
        }
    }

    void OnEnable() {
        // Cached before joining the list, because GetForce reads mPose on every match.
        mPose = transform;
        mList.Add( this );
    }
    void OnDisable() {
        mList.Remove( this );
    }

    public static Vector3 GetForce( int particleLayer, float invMass, Vector3 position ) {

        Vector3 ret = Vector3.zero;

        foreach ( var pm in mList ) {
            // Layer zero or below needs an exact mask match; a positive layer needs all its bits
            // in the mask, e.g. layer 5 matches mask 7 but not mask 4.
            bool isMatch =  particleLayer <= 0 && particleLayer == pm.mMask;
            isMatch |= particleLayer > 0 && ( pm.mMask & particleLayer )== particleLayer ;
            if( !isMatch ) {
                continue;
            }

            var dir = pm.mPose.localPosition - position;

            float strength = pm.power * 60;

            if( pm.inverseDistance ) {
                float sqGap = dir.sqrMagnitude;

                // Divides by the squared gap, but never by less than 10, so power 1 at gap² 100
                // gives 60/100*70000 = 42000 times invMass, capped at 420000 up close.
                if( sqGap > 10 )
                    strength /= sqGap;
                else
                    strength /= 10;

                strength *= 70000;
                strength *= invMass;
            }

            if( pm.xAxis ) {
                ret.x += strength * dir.x ;
            }
            if( pm.yAxis ) {
                ret.y += strength * dir.y ;
            }
            if( pm.zAxis ) {
                ret.z += strength * dir.z ;
            }
	    }

        return ret;
    }
}
