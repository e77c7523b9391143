using UnityEngine;

/// <summary>
/// Scrolls a UIPanel: each update moves the panel's transform by to*factor from its starting
/// position and shifts clipOffset by the same amount in the opposite direction. Begin records the
/// starting position and offset; a zero or negative duration jumps straight to the end and disables
/// the tween.
/// </summary>
public class TweenScroll : UITweener
{
	public Vector2 to;
	
	Vector3 mFromPos;
	Vector2 mFromOffset;
	UIPanel mPanel;
	
    public UIPanel cachedPanel
    {
	    get
	    {
		    if (mPanel == null)
		    {
			    mPanel = GetComponent<UIPanel>();
		    }
		    return mPanel;
	    }
    }

	public Vector2 value
	{
		// Returns the distance scrolled so far, measured from the offset recorded at Begin.
		get { return mFromOffset - cachedPanel.clipOffset; }
		set
		{
			transform.localPosition = mFromPos + (Vector3)value;
			cachedPanel.clipOffset = mFromOffset - value;
		}
	}

	protected override void OnUpdate (float factor, bool isFinished) { value = to * factor; }

	private void Init()
	{
		mPanel = GetComponent<UIPanel>();
	}
	
	static public TweenScroll Begin (GameObject go, float duration, Vector2 pos)
	{
		TweenScroll comp = UITweener.Begin<TweenScroll>(go, duration);
		// The origin is taken at Begin, so starting again scrolls relative to the current state.
		comp.mFromOffset = comp.cachedPanel.clipOffset;
		comp.mFromPos = comp.transform.localPosition;
		comp.to = pos;
		comp.Init();

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
