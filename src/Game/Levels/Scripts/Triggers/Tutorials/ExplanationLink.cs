/*
 * Draws a stretched graphic from the edge of a widget toward a target transform and recomputes it
 * every frame while a target is set. Setup must supply the widget before Trace, because Trace
 * calls Tick immediately. Update turns the object off once the target is gone.
 */
using UnityEngine;

public class ExplanationLink : MonoBehaviour
{
	public Transform pivot;
	public UIWidget graphic;

	UIWidget mWidget;
	Transform mTarget;
	Vector3 mOffsetEnd;
	bool mTargetIsWorldObject;
	bool mShowGraphic = true;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (mTarget == null)
		{
			TurnOff();
		}
		else
		{
			Tick();
		}
	}

	public void Setup (UIWidget w)
	{
		mWidget = w;
	}

	public void Trace (Transform target, bool world = false)
	{
		Trace(target, Vector3.zero, world);
	}
	
	public void Trace (Transform target, Vector3 offset, bool world = false)
	{
		mShowGraphic = true;
		mTarget = target;
		mOffsetEnd = offset;
		mTargetIsWorldObject = world;
		graphic.alpha = 0f;
		gameObject.SetActive(true);
		Tick();
	}

	public void GraphicVisible(bool visible)
	{
		mShowGraphic = visible;
	}

	public void TurnOff()
	{
		gameObject.SetActive(false);
	}
	
	void Tick ()
	{
		bool visible = true;

		Vector3 start = graphic.root.transform.InverseTransformPoint(mWidget.transform.position);
		Vector3 end = start;

		// World targets are projected through the main camera. A negative z means the point is
		// behind the camera, so the end point is mirrored and the graphic fades out.
		if (mTargetIsWorldObject)
		{
			end = mTarget.position + mOffsetEnd;
			end = Camera.main.WorldToScreenPoint(end);
			if (end.z < 0f) visible = false;
			end = FixedScreen.ScreenPointToFixedSpace(end);
		}
		else
		{
			end = graphic.root.transform.InverseTransformPoint(mTarget.position + mOffsetEnd);
		}

		float finalAlpha = (mShowGraphic) ? 1f : 0f;

		if (!visible)
		{
			end.x = -end.x;
			end.y = -end.y;
			finalAlpha = 0f;
		}
		
		graphic.alpha = Mathf.Lerp(graphic.alpha, finalAlpha, Time.deltaTime * 5f);
		
		float halfWidth = mWidget.width * 0.5f;
		float halfHeight = mWidget.height * 0.5f;

		// Clamps the start to the widget's rectangle. With a half-width of 50 centred at x 0, an
		// end at x 200 gives a start x of 50, and an end at x 20 gives a start x of 20.
		if (end.x > start.x + halfWidth) start.x = start.x + halfWidth;
		else if (end.x < start.x - halfWidth) start.x = start.x - halfWidth;
		else start.x = end.x;
		
		if (end.y > start.y + halfHeight) start.y = start.y + halfHeight;
		else if (end.y < start.y - halfHeight) start.y = start.y - halfHeight;
		else start.y = end.y;

		Vector3 delta = end - start;
		// The rotation is the direction to the end plus 90 degrees, and the width is set to the
		// start-to-end distance.
		float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg + 90;

		pivot.localPosition = start;
		pivot.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
		graphic.width = (int)delta.magnitude;
	}
}
