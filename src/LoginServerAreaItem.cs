/*
 * Shows a selectable list entry labelled with an integer range, such as one page of servers. One
 * static active item is shared by all instances: a click deselects the previous item, swaps
 * textures and then calls onItemClick. New items are cloned from a static template, so SetTemplate
 * must run before GetNew.
 */
using UnityEngine;

public class LoginServerAreaItem : MonoBehaviour {
	public UILabel text;

	public UITexture background;

	int mMin;

	int mMax;
	
	static LoginServerAreaItem mActiveItem;

	public static LoginServerAreaItem ActiveItem
	{
		get
		{
			return mActiveItem;
		}
	}

	public int Min
	{
		get {
			return mMin;
		}
	}

	public int Max
	{
		get {
			return mMax;
		}
	}

	static GameObject mTemplate;
	public static void SetTemplate(GameObject _template)
	{
		mTemplate = _template;
	}
	
	/// <summary>
	/// The template must carry this component, or the result is null.
	/// </summary>
	public static LoginServerAreaItem GetNew()
	{
		GameObject obj = Object.Instantiate(mTemplate) as GameObject;
		return obj.GetComponent<LoginServerAreaItem>();
	}

	public System.Action<LoginServerAreaItem> onItemClick;

	public void SetRange(int min, int max)
	{
		mMin = min;
		mMax = max;

		text.text = string.Format(Localization2.GetBold("login_range"), mMin, mMax);
	}

	void OnSelect()
	{
		ABM.Bind("ui/textures", "login_button_02", background);
	}

	void OnDeselect()
	{
		ABM.Bind("ui/textures", "login_button_01", background);
	}

	public void OnClick()
	{
		// Skipping the current item avoids deselecting it on a repeated click.
		if (null != mActiveItem && mActiveItem != this) {
			mActiveItem.OnDeselect();
		}
		mActiveItem = this;
		OnSelect();
		
		if (null != onItemClick) {
			onItemClick(this);
		}
	}
}
