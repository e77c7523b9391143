/*
 * Base class for scroll-list items. It holds the item's data and passes clicks to onItemClick
 * along with that data. It moves itself to a position either at once or over a 0.2-second tween,
 * and fade-outs use the same move to slide off-screen.
 */
using UnityEngine;

public class ScrollItem : MonoBehaviour {
	public enum FadeOutType {
		left,
		right,
		top,
		bottom
	}

	public delegate void ScrollItemDelegate(object _data);

	
	protected object mData;
	public ScrollItemDelegate onItemClick;

	public const float AnimationDuration = 0.2f;

	/// <summary>
	/// A subclass that returns false skips the click wiring in Awake; OnItemClick then only logs.
	/// </summary>
	protected virtual bool DefaultClickEvent {
		get {
			// default return true
			return true;
		}
	}

	void Awake() {
		if(DefaultClickEvent) {
			UIEventListener.Get(this.gameObject).onClick += this.OnItemClick;
		}
	}

	public virtual void OnItemClick(GameObject Sender) {
		if (onItemClick != null) {
			if(DefaultClickEvent) {
				onItemClick(mData);
			}
			else {
				Debug.Log("Try to invoke ScrollItem.OnItemClick() but property 'DefaultClickEvent' return false.");
			}
		}
	}
	
	public virtual void SetData(object _data) {
		this.mData = _data;
	}

	/// <summary>
	/// Both paths call onFinish, the tweened path when its tween ends, so callers get one
	/// completion signal either way.
	/// </summary>
	public void LocateTo(Vector2 pos, bool transition, EventDelegate.Callback onFinish = null) {
		if (transition) {
			TweenPosition tp = TweenPosition.Begin(this.gameObject, ScrollItem.AnimationDuration, pos);
			if (onFinish != null) {
				tp.SetOnFinished(new EventDelegate(onFinish));
			}
		}
		else {
			this.transform.localPosition = new Vector3(pos.x, pos.y, 0);
			if (onFinish != null) {
				onFinish();
			}
		}
	}

	public virtual void FadeOut(FadeOutType fadeType) {
		Vector2 to = transform.localPosition;
		if (fadeType == FadeOutType.left) {
			// Moves 1.5 screen widths or heights away. On a 1280-wide screen, left sends x to x
			// minus 1920.
			to = new Vector2(transform.localPosition.x - 1.5f * FixedScreen.width, transform.localPosition.y);
		}
		else if (fadeType == FadeOutType.right) {
			to = new Vector2(transform.localPosition.x + 1.5f * FixedScreen.width, transform.localPosition.y);
		}
		else if (fadeType == FadeOutType.top) {
			to = new Vector2(transform.localPosition.x, transform.localPosition.y + 1.5f * FixedScreen.height);
		}
		else if (fadeType == FadeOutType.bottom) {
			to = new Vector2(transform.localPosition.x, transform.localPosition.y - 1.5f * FixedScreen.height);
		}
		LocateTo(to, true);
	}
}
