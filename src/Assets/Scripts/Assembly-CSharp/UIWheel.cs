using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Wheel script attach to a GameObject for a wheel-like effect where the user can spin through items
/// </summary>
public class UIWheel : MonoBehaviour
{
	private const float dragThresholdDuration = 0.1f;

	// Template for the panels
	public GameObject panelTemplate;

	// Center of the wheel
	public Transform wheelCenter;

	// Radius of the wheel
	public float wheelRadius;
	/// <summary>
	/// This is the radius of the focused panel. Each item is also offset inward by this amount, so
	/// the focused item sits at the wheel center.
	/// </summary>
	public float wheelRadiusCenter;

	// Angle between each panel
	public float angleStep;

	// Minimum alpha for off center panels
	public float minAlpha;

	// Number of panels to show visible on each side of the focus
	public int numVisibleEachSide;

	// Wheel looping or not
	public bool looping;

	// Scaling factor
	public float dragStrength;

	// Soft clamping factor. how elastic it is at start/end
	public float softClamp;

	// How fast does the user rotate the wheel to make it rotate one value
	public float speedThreshold;

	// A knot plane that indicator of which page it is showing
	public UIKnot knot;

	// Indicates which entry is at the center of the wheel
	int mFocus;

	// Panel item that the wheel affects
	List<Transform> mPanels = new List<Transform>();
	GameObject mPanelRootTemplate = null;

	// Drag coefficient
	float mDragCoeff = -1.0f;

	// Is it being dragged now
	bool mDragging = false;

	// Time we started the drag
	float mDragStartTime;

	// Wheel position we started the drag
	float mDragStartLocation;

	// Location interpolation
	float mInterpolation;

	//-------------------------------------------------------------------------
	public void OnPress(bool value)
	{
		if (value)
		{
			// The drag starts from the current focus so the wheel does not jump. The start is also
			// the baseline for the release velocity.
			mDragStartLocation = mInterpolation = mFocus;
			mDragStartTime = Time.time;

			foreach (Transform panel in mPanels)
			{
				// Running tweens would fight the drag-driven pose, so they are stopped while the
				// user holds.
				OscillateRotation rot = panel.GetComponent<OscillateRotation>();
				TweenAlpha aln = panel.GetComponent<TweenAlpha>();
				TweenPosition pos = panel.GetComponent<TweenPosition>();

				if (rot) rot.End(false);
				if (aln) aln.enabled = false;
				if (pos) pos.enabled = false;
			}
		}
		else if (mDragging)
		{
			int stopAt = Mathf.FloorToInt(mInterpolation + 0.5f);

			// This is the velocity in panels per second since the press.
			float durationVelocity = (mInterpolation - mDragStartLocation) / (Time.time - mDragStartTime);
			float absDurationVelocity = Mathf.Abs(durationVelocity);

			//If fast speed median, need some momentum after letting go for this.
			if (absDurationVelocity > speedThreshold)
			{
				// A fast flick moves at least one panel in its direction, even when rounding would
				// snap back to the current focus.
				float sign = durationVelocity / absDurationVelocity;
				if (sign > 0)
					stopAt = Mathf.Max(stopAt, mFocus + 1);
				else
					stopAt = Mathf.Min(stopAt, mFocus - 1);
			}

			if (!looping)
			{
				stopAt = Mathf.Clamp(stopAt, 0, mPanels.Count - 1);
			}
			else
			{
				// This wraps by one turn only.
				if (stopAt >= mPanels.Count)
					stopAt -= mPanels.Count;

				if (stopAt < 0)
					stopAt += mPanels.Count;
			}

			SetFocus(stopAt);
			mDragging = false;
		}
	}

	//-------------------------------------------------------------------------
	public void OnDrag(Vector2 offset)
	{
		mDragging = true;

		// Determine the drag coefficient to make it pixel-perfect
		if (mDragCoeff < 0f)
			mDragCoeff = 1.0f / panelTemplate.GetComponent<UIWidget>().width;

		// Dragging one panel width moves dragStrength panels.
		mInterpolation -= offset.x * dragStrength * mDragCoeff;
		float halfpan = mInterpolation;

		if (!looping)
		{
			// Soft clamp
			if (halfpan < 0)
				halfpan /= (1 - softClamp * halfpan);
			
			float end = mPanels.Count - 1;
			
			if (halfpan > end)
			{
				float over = halfpan - end;
				halfpan = end + over / (1f + softClamp * over);
			}
		}

		// mInterpolation stays undamped. Only the displayed pose is softened, and release clamps
		// the target.
		Interpolate(halfpan);
	}

	//-------------------------------------------------------------------------
	public void Interpolate(float value)
	{
		for (int i = 0; i < mPanels.Count; ++i)
		{
			float angle, alpha, radius;
			this.GetPoseFromIndex(i, value, out angle, out alpha, out radius);
			mPanels[i].localRotation = Quaternion.AngleAxis(angle, Vector3.up);
			mPanels[i].localPosition = new Vector3(0, 0, radius);
			mPanels[i].GetComponent<UIWidget>().alpha = alpha;
		}
	}

	//-------------------------------------------------------------------------
	public GameObject AddPanel()
	{
		if (mPanelRootTemplate == null) mPanelRootTemplate = Resources.Load("Templates/Common/Wheel/WheelPanelRoot") as GameObject;
		GameObject item = GameObject.Instantiate(this.panelTemplate) as GameObject;
		Transform panelRoot = (GameObject.Instantiate(mPanelRootTemplate) as GameObject).transform;

		item.transform.SetParent(panelRoot, false);
		panelRoot.SetParent(this.wheelCenter, false);

		// Position the panel so that it's aligned with the center of the wheel
		panelRoot.localRotation = Quaternion.AngleAxis(180, Vector3.up);
		// The panel stays hidden until SetFocus or Interpolate poses it.
		panelRoot.GetComponent<UIWidget>().alpha = 0f;
		panelRoot.localPosition = new Vector3(0, 0, wheelRadius);
		item.transform.localPosition = new Vector3(0, 0, -this.wheelRadiusCenter);

		mPanels.Add(panelRoot);
		// The knot is rebuilt with the new count on every add.
		if (knot) knot.Setup(mPanels.Count);
		return item;
	}

	//-------------------------------------------------------------------------
	public void SetFocus(int centeredAt)
	{
		for (int i = 0; i < mPanels.Count; ++i)
		{
			mPanels[i].transform.GetChild(0).localPosition = new Vector3(0, 0, -this.wheelRadiusCenter);

			float angle, alpha, radius;
			// Panels near the new or the old focus animate, and the rest jump into place.
			bool animate = this.GetPoseFromIndex(i, centeredAt, out angle, out alpha, out radius);

			if (animate)
			{
				OscillateRotation.Begin(mPanels[i].gameObject, new Vector3(0, angle, 0), Vector3.zero);
				TweenAlpha.Begin(mPanels[i].gameObject, 0.12f, alpha);
				TweenPosition.Begin(mPanels[i].gameObject, 0.12f, new Vector3(0, 0, radius));
			}
			else
			{
				mPanels[i].localRotation = Quaternion.AngleAxis(angle, Vector3.up);
				mPanels[i].GetComponent<UIWidget>().alpha = alpha;
				mPanels[i].localPosition = new Vector3(0, 0, radius);
				
			}
		}

		if (knot) knot.Set(centeredAt);
		// This is set after the loop because GetPoseFromIndex compares against the previous focus.
		mFocus = centeredAt;
	}

	//--------------------------------------------------------------------------
	public void SetFocus(Transform item)
	{
		// Walking up lets a click on a nested child resolve to its panel root.
		for (Transform t = item; t != null; t = t.parent)
		{
			int index = this.mPanels.IndexOf(t);
			if (index >= 0)
			{
				this.SetFocus(index);
				return;
			}
		}
	}

	//--------------------------------------------------------------------------
	public void Offset(int offset)
	{
		this.SetFocus(mFocus + offset);
	}

	bool GetPoseFromIndex(int index, float centerAt, out float angle, out float alpha, out float radius)
	{
		float distwithsign;

		if (this.looping)
		{
			// A looping wheel takes the shorter way round. With 10 panels, index 9 centered at 0
			// becomes -1.
			distwithsign = index - centerAt;
			if (distwithsign > this.mPanels.Count * 0.5f)
			{
				index -= mPanels.Count;
			}

			if (distwithsign < -this.mPanels.Count * 0.5f)
			{
				index += mPanels.Count;
			}
		}

		distwithsign = index - centerAt;

		float dist = Mathf.Abs(distwithsign);
		alpha = 0;

		if (dist < this.numVisibleEachSide + 1)
		{
			// With 2 visible each side and minAlpha 0.2, dist 0 gives 1, dist 1 gives 0.6 and dist
			// 2 gives 0.2. Past that it fades to 0.
			alpha = (this.numVisibleEachSide - dist) / this.numVisibleEachSide;
			alpha = alpha * (1 - this.minAlpha) + this.minAlpha;
			alpha = Mathf.Clamp01(alpha);
		}

		angle = -distwithsign * this.angleStep;
		// Lerp clamps, so every panel at distance 1 or more uses wheelRadius.
		radius = Mathf.Lerp(this.wheelRadiusCenter, this.wheelRadius, dist);

		bool shouldanimate = (dist <= this.numVisibleEachSide) || Mathf.Abs(index - mFocus) <= numVisibleEachSide;

		return shouldanimate;
	}
}
