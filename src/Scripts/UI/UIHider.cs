/*
 * Hides and shows UI elements by sliding them to a preset off-screen coordinate, fading their
 * alpha, or both. Each instance adds itself to a static list in Awake and removes itself in
 * OnDestroy. The static calls that take a layer act on that list; the calls that take a Transform
 * act on the UIHider components collected under that root. An animated position hide sets mHiding,
 * and Update deactivates the object after MaxDuration seconds. Show reactivates the object,
 * cancels that pending deactivation and runs onShow.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHider : MonoBehaviour 
{
    public enum Layer
    {
        FaceButton = 0,
        TopBar,
        BottomBar,
        Unused3,
        Unused4,
        Unused5,
        Unused6,
        Unused7,
        Unused8,
        Unused9,
        Unused10, // This is pretty much for a failsafe
        SecondaryTopBar,
        SecondaryBottomBar,
        SecondaryContent,
        SecondaryContent1,
        SecondaryContent2,
        GuideDialogue,
        /// <summary>
        /// Layers are compared by number, so passing includingLowerLayers with GameMinimap reaches
        /// every layer below 128, and with Undefined it reaches every layer.
        /// </summary>
        GameMinimap = 128,
        Undefined   = 255
    }

    public enum Style
    {
        Position,
        Alpha,
        PositionAndAlpha
    }   

    public enum Direction
    {
        Horizontal,
        Vertical
    }

    const float MaxDuration = 1.0f;

    static List<UIHider> mInstances = new List<UIHider>();

    public Layer    layer;
    public Style    style;
    public float    maxAlpha;

    public Direction    direction;
    public float    visiblePosition;
    public float    invisiblePosition;
    bool            mHidden  = false;
    bool            mHiding  = false;
    float           mTimer   = 0;

    public List<EventDelegate>          onShow          = new List<EventDelegate>();

    /// <summary>
    /// True when Hide has flagged the element or when the object is inactive.
    /// </summary>
    public bool hidden { get { return mHidden || !gameObject.activeSelf; } }

    public bool hiding { get { return mHiding; } }

    void Awake()
    {
        mInstances.Add(this);
    }

    void OnDestroy()
    {
        mInstances.Remove(this);
    }

    void Update()
    {
        if(mHiding)
        {
            mTimer += Time.deltaTime;
            if(mTimer > MaxDuration)
            {
                gameObject.SetActive(false);
                mHiding = false;
            }
        }
    }

	public void Hide(bool immediately)
    {
        // An inactive element is already hidden, so the call returns without setting mHidden.
        if(!gameObject.activeSelf)  return;

        mHidden = true;
        if(style == Style.Position || style == Style.PositionAndAlpha)
        {
            Vector3 loc = transform.localPosition;
            if(direction == Direction.Horizontal) 
            {
                loc.x = invisiblePosition; 

                AnchoredToCamera anchor = GetComponent<AnchoredToCamera>();
                if (anchor) 
                {
                    if (anchor.type == AnchoredToCamera.Type.Left) {
                        // For an anchored element the hidden x is its anchored position shifted by
                        // invisiblePosition - visiblePosition. With width 1920, distance 100,
                        // invisible -300 and visible 0, x = -960 + 100 - 300 = -1160.
                        loc.x = -FixedScreen.width * 0.5f + anchor.distance + invisiblePosition - visiblePosition;
                    }
                    if (anchor.type == AnchoredToCamera.Type.Right) {
                        loc.x = FixedScreen.width * 0.5f - anchor.distance + invisiblePosition - visiblePosition;
                    }
                }
            }

            else                                            loc.y = invisiblePosition;

            // An immediate hide only moves the element and starts no timer, so the object stays
            // active.
            if (immediately)    transform.localPosition = loc;
            else
            {   
                OscillatePosition.Begin(gameObject, loc, Vector3.zero);

                mHiding  = true;
                mTimer   = 0;
            }
        }

        if(style == Style.Alpha || style == Style.PositionAndAlpha)
        {
            UIWidget widget = GetComponent<UIWidget>();
            // Alpha is set at once only when a UIWidget is present; otherwise it fades over 0.1
            // seconds.
            if (immediately && widget)    widget.alpha = 0;
            else                          TweenAlpha.Begin(gameObject, 0.1f, 0);
        }
	}

    public void         Show()
    {
        mHidden  = false;
        mHiding  = false;
        mTimer   = 0;

        // The object is activated before onShow runs and the tweens start, so both act on a live
        // object.
        gameObject.SetActive(true);
        EventDelegate.Execute(onShow);

        if(style == Style.Position || style == Style.PositionAndAlpha)
        {
            Vector3 loc = transform.localPosition;

            if(direction == Direction.Horizontal) 
            {
                loc.x = visiblePosition;

                AnchoredToCamera anchor = GetComponent<AnchoredToCamera>();
                if (anchor)
                {
                    if (anchor.type == AnchoredToCamera.Type.Left)
                    {
                        loc.x = -FixedScreen.width * 0.5f + anchor.distance;
                    }
                    if (anchor.type == AnchoredToCamera.Type.Right)
                    {
                        loc.x = FixedScreen.width * 0.5f - anchor.distance;
                    }
                }
            }
            else                                            loc.y = visiblePosition;

            OscillatePosition.Begin(gameObject, loc, Vector3.zero);
        }
        // Alpha returns to maxAlpha over 0.2 seconds.
        if(style == Style.Alpha || style == Style.PositionAndAlpha)     TweenAlpha.Begin(gameObject, 0.2f, maxAlpha);
    }

    public static void  HideImmediately(Layer layer, bool includingLowerLayers = false)
    {
        foreach (UIHider h in mInstances)
        {
            if (h.layer == layer || ((h.layer < layer) && includingLowerLayers == true))
            {
                h.Hide(true);
            }
        }
    }

    public static void  Hide(Layer layer, bool includingLowerLayers = false)
    {
        foreach (UIHider h in mInstances) 
        {
            if(h.layer == layer || ((h.layer < layer) && includingLowerLayers == true) )
            {
                h.Hide(false);      
            }
        }
    }

    public static void  Show(Layer layer, bool includingLowerLayers = false)
    {
        foreach (UIHider h in mInstances)
        {
            if (h.layer == layer || ((h.layer < layer) && includingLowerLayers == true))
            {
                h.Show();
            }
        }
    }

    public static void  HideImmediately(Transform root, bool allLayers = false)
    {
        List<UIHider> lists = new List<UIHider>();
        GameUtility.CollectComponents<UIHider>(root, lists);
        foreach(UIHider h in lists)
        {
            // Elements on the Undefined layer are left alone unless allLayers is set;
            // Hide(Transform) below has no such filter.
            if(allLayers || h.layer != Layer.Undefined) 
                h.Hide(true);
        }
    }

    public static void  Hide(Transform root)
    {
        List<UIHider> lists = new List<UIHider>();
        GameUtility.CollectComponents<UIHider>(root, lists);
        foreach(UIHider h in lists)
        {
            h.Hide(false);
        }
    }

    public static void  Show(Transform root, bool allLayers = false)
    {
        List<UIHider> lists = new List<UIHider>();
        GameUtility.CollectComponents<UIHider>(root, lists);
        foreach(UIHider h in lists)
        {
            if(allLayers || h.layer != Layer.Undefined) 
                h.Show();
        }
    }
}
