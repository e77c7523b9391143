using System.Collections.Generic;

using UnityEngine;

// Registry of outlined models; an outline shows in the frames its mEffective is set
public static class OutlineRenderer {
	public class Object {
		public readonly Transform mTarget;
		public readonly Color mColor;
		public bool mEffective;

		public Object(Transform target, Color color) {
			mTarget = target;
			mColor = color;
		}
	}

	private static List<Object> mObjects = new List<Object>();

	public static Object Add(Transform target, Color color) {
		mObjects.RemoveAll(o => o.mTarget == null);
		Object outline = new Object(target, color);
		mObjects.Add(outline);
		return outline;
	}

	public static void Remove(Object outline) {
		mObjects.Remove(outline);
	}
}
