// Stand-in for NGUI's UICamera and UIEventListener: touch state and the events NGUI sends by SendMessage.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public float pressTime = 0f;
		public bool pressStarted = false;
		public bool dragStarted = false;
		public float deltaTime { get { return RealTime.time - pressTime; } }
		public bool isOverUI { get { return current != null && current != fallThrough; } }
	}

	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public static List<UICamera> list = new List<UICamera>();
	public static UICamera current;
	public static GameObject fallThrough;
	public static GameObject hoveredObject;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -100;

	public static VoidDelegate onClick, onDragStart, onDragEnd;
	public static BoolDelegate onHover, onPress;
	public static VectorDelegate onDrag;

	public static List<MouseOrTouch> activeTouches = new List<MouseOrTouch>();
	static List<int> mTouchIDs = new List<int>();
	static MouseOrTouch[] mMouse = new MouseOrTouch[] { new MouseOrTouch(), new MouseOrTouch(), new MouseOrTouch() };
	static int mNotifying = 0;

	public static bool isOverUI { get { return hoveredObject != null && hoveredObject != fallThrough; } }
	public static bool MouseNotOverUI { get { MouseOrTouch m = mMouse[0]; return !isOverUI && !m.isOverUI; } }

	public static MouseOrTouch GetMouse(int button) { return mMouse[button]; }

	public static MouseOrTouch GetTouch(int id) { return GetTouch(id, false); }

	public static MouseOrTouch GetTouch(int id, bool createIfMissing)
	{
		if (id < 0) return GetMouse(Mathf.Clamp(-id - 1, 0, 2));
		for (int i = 0; i < mTouchIDs.Count; ++i) if (mTouchIDs[i] == id) return activeTouches[i];
		if (!createIfMissing) return null;
		MouseOrTouch touch = new MouseOrTouch();
		touch.pressTime = RealTime.time;
		activeTouches.Add(touch);
		mTouchIDs.Add(id);
		return touch;
	}

	static void RemoveTouch(int id)
	{
		int i = mTouchIDs.IndexOf(id);
		if (i < 0) return;
		mTouchIDs.RemoveAt(i);
		activeTouches.RemoveAt(i);
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (mNotifying > 10) return;
		if (go == null || !go.activeInHierarchy) return;
		++mNotifying;
		try { go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver); }
		finally { --mNotifying; }
	}

	/// <summary>
	/// Cameras stay in enable order in this stub, unlike NGUI, which sorts this list by camera
	/// depth; Begin takes list[0].
	/// </summary>
	protected void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected void OnDisable() { list.Remove(this); }

	static MouseOrTouch Begin(int touchID)
	{
		current = list.Count > 0 ? list[0] : null;
		currentTouchID = touchID;
		currentTouch = GetTouch(touchID, true);
		return currentTouch;
	}

	static void End()
	{
		currentTouch = null;
		currentTouchID = -100;
		current = null;
	}

	// Stand-in only: what NGUI does when a finger or mouse button (touchID < 0) goes down or up over go.
	public static void Press(GameObject go, bool pressed, int touchID = -1)
	{
		if (go == null) go = fallThrough;
		MouseOrTouch t = Begin(touchID);
		if (pressed)
		{
			t.pressStarted = true;
			t.dragStarted = false;
			t.pressed = go;
			t.current = go;
			t.dragged = go;
			t.pressTime = RealTime.time;
			t.delta = t.totalDelta = Vector2.zero;
			if (onPress != null) onPress(go, true);
			Notify(go, "OnPress", true);
		}
		else Release(t, go, touchID, false);
		End();
	}

	static void Release(MouseOrTouch t, GameObject go, int touchID, bool click)
	{
		GameObject p = t.pressed;
		if (onPress != null) onPress(p, false);
		Notify(p, "OnPress", false);
		if (t.dragStarted)
		{
			if (onDragEnd != null) onDragEnd(t.dragged);
			Notify(t.dragged, "OnDragEnd", null);
		}
		if (p != null && (click || p == go))
		{
			if (onClick != null) onClick(p);
			Notify(p, "OnClick", null);
		}
		t.pressStarted = false;
		t.dragStarted = false;
		t.pressed = null;
		t.dragged = null;
		t.current = null;
		if (touchID >= 0) RemoveTouch(touchID);
	}

	// Stand-in only: press and release over go, as a tap; sends OnPress(true), OnPress(false), OnClick.
	public static void Click(GameObject go, int touchID = -1)
	{
		if (go == null) go = fallThrough;
		Press(go, true, touchID);
		MouseOrTouch t = Begin(touchID);
		Release(t, go, touchID, true);
		End();
	}

	// Stand-in only: move a pressed touch by delta (screen pixels); sends OnDragStart once, then OnDrag.
	public static void Drag(GameObject go, Vector2 delta, int touchID = -1)
	{
		MouseOrTouch t = Begin(touchID);
		if (go == null) go = t.dragged != null ? t.dragged : fallThrough;
		t.pos += delta;
		t.delta = delta;
		t.totalDelta += delta;
		if (!t.dragStarted)
		{
			t.dragStarted = true;
			t.dragged = go;
			if (onDragStart != null) onDragStart(go);
			Notify(go, "OnDragStart", null);
		}
		if (onDrag != null) onDrag(go, delta);
		Notify(go, "OnDrag", delta);
		End();
	}

	// Stand-in only: the pointer enters (true) or leaves (false) go.
	public static void Hover(GameObject go, bool isOver)
	{
		hoveredObject = isOver ? go : null;
		mMouse[0].current = hoveredObject;
		if (onHover != null) onHover(go, isOver);
		Notify(go, "OnHover", isOver);
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onSubmit, onClick, onDragStart, onDragEnd;
	public BoolDelegate onHover, onPress;
	public VectorDelegate onDrag;

	protected void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
	protected void OnClick() { if (onClick != null) onClick(gameObject); }
	protected void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
	protected void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	protected void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
	protected void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	protected void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
