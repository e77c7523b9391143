/*
 * Spawns a visual effect where each new touch or mouse press starts and keeps it on the finger
 * until release. Update does nothing during a match or when touch control is off. Otherwise it
 * creates the host panel when needed, passes presses that started this frame to Process, then runs
 * Sweep. Process records one TapInstance per touch and ignores touches already recorded. With
 * indicatorTemplate2 set it spawns a looping particle effect with a magnet that follows the touch;
 * otherwise it plays a one-shot grow, spin and fade indicator. Sweep moves the tracked effects
 * with their touches and retires the instances whose touch ended.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TapIndicator : MonoBehaviour 
{
    class TapInstance
    {
        public UICamera.MouseOrTouch    mTouch;
        public bool                     mProcessed;
        public UIParticles              mEffect;
        public Transform                mMagnetPose;
        public Transform                mPose;
        /// <summary>
        /// Cleared by Sweep once the touch has moved more than about 15.8 pixels in total (squared
        /// length 250); only instances still marked as taps get the burst force on release.
        /// </summary>
        public bool                     mIsTap;

        public TapInstance(UICamera.MouseOrTouch touch, bool processed, UIParticles effect, Transform pose)
        {
            mIsTap  = true;
            mTouch  = touch;
            mProcessed  = processed;
            mEffect     = effect;
            mPose   = pose;
        }
    }

    /// <summary>
    /// Scale the one-shot indicator grows to from zero.
    /// </summary>
    const float                     scale   = 2.8f;
    public GameObject               panelTemplate;
    public GameObject               indicatorTemplate;
    public GameObject               indicatorTemplate2;

    public float                    magnetPower;
    /// <summary>
    /// Force given to a released tap's particles; its x sign is flipped at random.
    /// </summary>
    public Vector3                  tapForce;

    private List<TapInstance>       mTaps = new List<TapInstance>();
    /// <summary>
    /// Runs from -1 down to -8 and is set as both the magnet's mask and the particles' layer, so
    /// each magnet is paired with its own effect.
    /// </summary>
    private int mSeed = -1;
    private GameObject mPanel;

    void Update()
    {
        if(Matchup.inGame)  return;

        if (!Defines.TouchControl) return;
        List<UICamera.MouseOrTouch> list   = UICamera.activeTouches;
        // The Equals check also catches a panel object that has been destroyed but not yet set to
        // null.
        if(mPanel == null || mPanel.Equals(null))   mPanel = Instantiate(panelTemplate);

        foreach(UICamera.MouseOrTouch touch in list)
        {
            if (touch.pressStarted) Process(touch);
        }

        UICamera.MouseOrTouch m = UICamera.GetMouse(0);
        if (m.pressStarted)     Process(m);
        Sweep(list, m);
    }

    void Sweep(List<UICamera.MouseOrTouch> list, UICamera.MouseOrTouch mouse)
    {
        // Instances to retire are collected first and removed after the loop, because removing
        // items from mTaps during the foreach would throw.
        List<TapInstance>   del = new List<TapInstance>();
        
        foreach(TapInstance tap in mTaps)
        {
            // The mouse entry is retired when its button is released; a touch entry is retired
            // when the touch leaves the active list.
            if(mouse == tap.mTouch) 
            {
                if(!mouse.pressed) del.Add(tap);
            }
            else if(!list.Contains(tap.mTouch) )
            {
                del.Add(tap);
            }

			if(tap.mTouch.totalDelta.sqrMagnitude > 250)	
				tap.mIsTap = false;

            if(tap.mPose)
            {
                Vector3 pos = FixedScreen.ScreenPointToFixedSpace(tap.mTouch.pos);
                if(tap.mMagnetPose)     tap.mMagnetPose.localPosition = pos;
                tap.mPose.localPosition = pos; 
            }
        }

        foreach(TapInstance d in del)
        {
            if(d.mEffect != null)
            {
                d.mEffect.StopLooping();
                if(d.mIsTap)    
                {
                    Vector3 force = tapForce;
                    if(Random.value < 0.5f)  force.x = -force.x;
                    d.mEffect.SetForce(force, true);
                }
                // Looping stops first and the object is destroyed after one second, so the
                // particles already emitted can play out.
                Destroy(d.mEffect.gameObject, 1);
            }

            if(d.mMagnetPose)
            {
                Destroy(d.mMagnetPose.gameObject, 1);
            }

            mTaps.Remove(d);            
        }
    }

    void Process(UICamera.MouseOrTouch touch)
    {
        // A touch that already has an instance gets no second effect.
        bool processed = false;
        foreach(TapInstance tap in mTaps)
        {
            if(tap.mTouch == touch) processed = true;
        }

        if(!processed)
        {
            GameObject go = null;
            if(indicatorTemplate2)
            {
                go = Instantiate(indicatorTemplate2) as GameObject;
                go.transform.SetParent(mPanel.transform, false);
                go.transform.localPosition = FixedScreen.ScreenPointToFixedSpace(touch.pos);
                UIParticles particles = go.GetComponent<UIParticles>();

                TapInstance tap = new TapInstance(touch, true, particles, go.transform);
                tap.mMagnetPose = (new GameObject("_Magnet", typeof(UIParticleMagnet))).transform;
                UIParticleMagnet pm = tap.mMagnetPose.GetComponent<UIParticleMagnet>();

                pm.power = magnetPower;
                pm.inverseDistance = false;
                pm.mask = mSeed;
                pm.zAxis = false;

                particles.layer = mSeed;

                tap.mMagnetPose.SetParent(mPanel.transform, false);
                mTaps.Add(tap);
                
                // Moves to the next mask and layer value, wrapping from -8 back to -1.
                -- mSeed;
                if(mSeed < -8) mSeed = -1;
            }
            else
            {
                go = Instantiate(indicatorTemplate) as GameObject;
                go.transform.SetParent(mPanel.transform, false);
                go.transform.localPosition = FixedScreen.ScreenPointToFixedSpace(touch.pos);

                go.transform.localScale = Vector3.zero;
                OscillateScale.Begin(go, Vector3.one * scale, Vector3.zero);
                OscillateRotation.Begin(go, Vector3.zero, new Vector3(0,0,1080.0f));
                TweenAlpha.Begin(go, 0.3f, 0.0f);
                // The one-shot indicator removes itself after one second. Its instance has no
                // effect or pose but still blocks repeat spawns for the touch until Sweep retires
                // it.
                Destroy(go, 1);


                mTaps.Add(new TapInstance(touch, true, null, null));    
            }
        }   
    }
}
