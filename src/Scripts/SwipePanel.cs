/*
 * Lays out a ring of UI panels around a fractional center index, lets the user drag the ring
 * sideways and snaps it to a whole index on release. LateUpdate reads a touch or mouse through
 * GetInput each frame and calls BeginDrag, Drag and EndDrag as that input appears, moves and
 * disappears. mCenterAt is the shared position and is kept wrapped into the panel count. Drag
 * places the panels directly through Interpolate, while Set either places them or starts spring,
 * alpha and rotation tweens toward the target. Both take each panel's pose from GetPoseFromIndex.
 */
using UnityEngine;

public class SwipePanel : MonoBehaviour
{
    public UIRect[]         panels;
    /// <summary>
    /// Swipe speed in panel indices per second above which a release moves one panel in the drag
    /// direction instead of rounding.
    /// </summary>
    public float velocityCutoff;
    public float leftMargin;
    public float elementWidth;
    public float cellWidth;
    public float depthFalloff;
    public float rotationFalloff;
    /// <summary>
    /// Distance in indices at which fading starts; at maxFadeDis the alpha reaches 1 - maxFade.
    /// </summary>
    public float startFadeDis;
    public float maxFadeDis;
    public float maxFade;

    bool    mHasInput = false;
    int     mTouchId = -1;
    float   mCenterAt = 0.0f;
    float   mBeginDragTime;
    float   mBeginDragCenter;

    void Start()
    {
        Set(0.0f, false);
    }

    void LateUpdate()
    {
        UICamera.MouseOrTouch touch = GetInput();
        if (touch != null) 
        {
            // The first frame with input only starts the drag, and deltas are applied only once
            // the touch reports dragStarted.
            if (!mHasInput)
            {
                BeginDrag();
            }
            else if (touch.dragStarted)
            {
                Drag(touch.delta);
            }
        }
        if (touch == null && mHasInput)
            EndDrag();
        mHasInput = touch != null;
    }

    void BeginDrag()
    {
        // Running tweens are stopped so they don't overwrite the positions Drag writes directly.
        for(int i = 0 ; i < panels.Length ; i++)
        {
            SpringPosition spring = panels[i].GetComponent<SpringPosition>();
            if(spring)  spring.enabled = false;

            TweenAlpha alpha = panels[i].GetComponent<TweenAlpha>();
            if(alpha)   alpha.enabled = false;

            OscillateRotation rotation = panels[i].GetComponent<OscillateRotation>();
            if(rotation)    rotation.End(false);
        }

        // The start time and center give EndDrag the average swipe speed.
        mBeginDragTime = RealTime.time;
        mBeginDragCenter = mCenterAt;
    }

    void EndDrag()
    {
        // The offset is taken along the shorter way round the ring; with 5 panels, a drag from 4.8
        // to 0.3 gives -4.5, which becomes 0.5.
        float offset = mCenterAt - mBeginDragCenter;
        if (offset > panels.Length * 0.5f)
            offset -= panels.Length;
        if (offset < -panels.Length * 0.5f)
            offset += panels.Length;

        // With a fast swipe the target is the drag's start center plus or minus one; otherwise the
        // current center is rounded by adding 0.5 and truncating, so 2.6 snaps to 3.
        float velocity = (float)(offset / (RealTime.time - mBeginDragTime));
        float dir = Mathf.Abs(velocity);
        if(dir > velocityCutoff)
            Set((int)(mCenterAt - offset + velocity / dir), true);
        else
            Set((int)(mCenterAt + 0.5f), true);
    }

    void Drag(Vector2 delta)
    {
        // 500 pixels of horizontal drag move the center by one panel, and dragging right lowers
        // the index.
        mCenterAt -= delta.x * 0.002f;

        // Keeps the center within 0 to panels.Length so the wrap in GetPoseFromIndex needs at most
        // one shift.
        if (mCenterAt > panels.Length)
            mCenterAt -= panels.Length;

        if (mCenterAt < 0.0f)
            mCenterAt += panels.Length;

        Interpolate(mCenterAt);
    }

    void Set(float value, bool tween)
    {
        for(int i = 0 ; i < panels.Length ; i++)
        {
            float alpha, angle;
            Vector3 loc;
            GetPoseFromIndex(i, value, out loc, out angle, out alpha);

            // Panels are only switched on here, so they are visible while tweening in; Interpolate
            // switches off the panels whose alpha is zero.
            if(alpha > 0.0f && !panels[i].gameObject.activeSelf)
                panels[i].gameObject.SetActive(true);

            if(tween)
            {
                SpringPosition.Begin(panels[i].gameObject, loc, 10);
                TweenAlpha.Begin(panels[i].gameObject, 0.2f, alpha);
                OscillateRotation.Begin(panels[i].gameObject, new Vector3(0,angle,0), Vector3.zero);
            }
            else
            {
                panels[i].transform.localPosition = loc;
                panels[i].transform.localRotation = Quaternion.AngleAxis(angle, Vector3.up);
                panels[i].alpha = alpha;
            }
        }

        // The center takes the target value at once, even while tweens are still running, so the
        // next drag starts from the target.
        mCenterAt = value;
    }

    void Interpolate(float value)
    {
        for(int i = 0 ; i < panels.Length ; i++)
        {
            float alpha, angle;
            Vector3 loc;
            GetPoseFromIndex(i, value, out loc, out angle, out alpha);

            if(alpha > 0)
            {
                if(!panels[i].gameObject.activeSelf)
                    panels[i].gameObject.SetActive(true);
            }
            else
            {
                if(panels[i].gameObject.activeSelf)
                    panels[i].gameObject.SetActive(false);
            }

            panels[i].transform.localPosition = loc;
            panels[i].transform.localRotation = Quaternion.AngleAxis(angle, Vector3.up);
            panels[i].alpha = alpha;
        }
    }

    UICamera.MouseOrTouch GetInput()
    {
        // First try to see if we have an active touch
        UICamera.MouseOrTouch touch = null;
        // A finger that is already tracked is looked up again by its id.
        if (mTouchId > 0) {
            touch = UICamera.GetTouch(mTouchId, false);
        }

        // If we don't have an active touch, simply find any new one
        if (touch == null) {
            // Otherwise the first current touch is taken, and its finger id is stored for the next
            // frames.
            if (Input.touches.Length > 0) {
                mTouchId = Input.GetTouch(0).fingerId;
                touch = UICamera.GetTouch(mTouchId, false);
            } else {
                mTouchId = -1;
            }
        }

        // Also consider the mouse as a valid input
        if (touch == null && Input.GetMouseButton(0))
            touch = UICamera.GetMouse(0);
        
        return touch;
    }

    void GetPoseFromIndex(int index, float centerAt, out Vector3 location, out float rotation, out float alpha)
    {
        // Each panel moves to the copy of its index that is nearest the center. With 5 panels and
        // center 0.2, panel 4 has distance 3.8 > 2.5, so it becomes -1 and sits just left of panel
        // 0.
        float dis = index - centerAt;
        if (dis > panels.Length * 0.5f)
            index -= panels.Length;
        if (dis < -panels.Length * 0.5f)
            index += panels.Length;

        float i = index - centerAt;

        float vAbs = Mathf.Abs(i);
        alpha = 0.0f;
        location = Vector3.zero;
        // At distance 0 the panel's left edge sits leftMargin right of x = -1024, and each further
        // index adds cellWidth.
        location.x = i * cellWidth - 1024.0f + leftMargin + elementWidth * 0.5f;
        location.z = vAbs * depthFalloff;
        rotation = i * rotationFalloff;
        // This is a linear ramp. At vAbs = startFadeDis it gives 1, at vAbs = maxFadeDis it gives
        // 1 - maxFade, and the clamp keeps the result in 0 to 1.
        alpha = (vAbs * maxFade + startFadeDis - maxFadeDis - (startFadeDis * maxFade)) / (startFadeDis - maxFadeDis);
        alpha = Mathf.Clamp01(alpha);
    }
}
