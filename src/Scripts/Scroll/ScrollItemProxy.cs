/*
 * Stands in for one scroll-list item, keeping its data and position so the real component exists
 * only when needed. Setting Visible true creates it through T's public static GetNew and applies
 * parent, data, position and click handler. Data and LocateTo are passed on to any live instance.
 */
using UnityEngine;

public class ScrollItemProxy<T> where T : ScrollItem {
	private T mTarget;
	private object mData;
	private bool mVisible;
	private Vector2 mPos;
	
	public ScrollItem.ScrollItemDelegate onItemClick;
	
	
	public bool HasInstance {
		get {
			return (null != mTarget);
		}
	}
	
	//	发布实例给外界 以便稍后单独调用某些方法
	public T Instance {
		get {
			return mTarget;
		}
	}

	public Vector2 Pos {
		get {
			return mPos;
		}
		set {
			mPos = value;
		}
	}
	
	public Transform Parent {
		get;
		set;
	}
	
	public object Data {
		get {
			return mData;
		}
		set {
			mData = value;
			if (null != mTarget) {
				mTarget.SetData(mData);
			}
		}
	}
	
	public bool Visible {
		get {
			return mVisible;
		}
		set {
			mVisible = value;
			if (mVisible) {
				if (null == mTarget) {
					CreateInstance();
				}
				// Reached only with an instance, since CreateInstance throws when GetNew returns
				// null.
				mTarget.gameObject.SetActive(true);
			}
			else {
				if (mTarget) {
					mTarget.gameObject.SetActive(false);
				}
			}
		}
	}
	
	
	private void CreateInstance() {
		if (null == mTarget) {
			mTarget = GetNew();
			if (null != mTarget) {
				mTarget.transform.SetParent(Parent, false);
				mTarget.transform.localPosition = Vector3.zero;
				mTarget.onItemClick = onItemClick;
			}
			else {
				throw new System.NotImplementedException("Invalid implementation of 'GetNew' method for class " + typeof(T).Name);
			}
		}
		mTarget.SetData(mData);
		mTarget.transform.localPosition = mPos;
	}
	
	public void LocateTo(Vector2 pos, bool transition, EventDelegate.Callback onFinish = null) {
		mPos = pos;
		if (!mTarget) {
			return;
		}
		mTarget.LocateTo(pos, transition, onFinish);
	}

	public void FadeOut(ScrollItem.FadeOutType fadeType) {
		if (null != mTarget) {
			mTarget.FadeOut(fadeType);
		}
	}
	
	public void Reset() {
		if (mTarget != null) {
			mTarget.SetData(null);
		}
		mData = null;
		mPos = Vector3.zero;
		// Hides the instance but keeps it, so setting Visible true later reuses it. onItemClick is
		// cleared on the proxy only, not on that instance.
		this.Visible = false;
		onItemClick = null;
	}
	
	private static T GetNew() {
		T retValue = default(T);
		System.Type type = typeof(T);
		// Calls a public static parameterless GetNew on T by reflection; if T has none,
		// InvokeMember throws.
		retValue = type.InvokeMember("GetNew", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, null, new object[] { }) as T;
		return retValue;
	}
}
