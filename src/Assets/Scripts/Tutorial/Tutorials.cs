using UnityEngine;

// State shared by the tutorial scenes.
public static class Tutorials
{
	// where tip windows settle, and the offset they fly in from
	public static readonly Vector3 TipWindowPosition = new Vector3(0f, -320f, 0f);
	public static readonly Vector2 TipWindowDelta = new Vector2(2048f, 0f);

	static bool mCompleted;

	// set when the tutorial ends; an account past the guide has completed it too
	public static bool completed
	{
		get { return mCompleted || (LocalAccount.HasRoleLogin() && LocalGuide.Instance != null && LocalGuide.Instance.Complete()); }
		set { mCompleted = value; }
	}
}
