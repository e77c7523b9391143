/*
 * A tab button that joins its UISimpleTabGroup in Awake and is switched on or off by that group.
 * OnTabChange swaps and fades the sprite, recolours the label, shows or hides the content object
 * and calls onTabChange. Clicking a tab that is off asks the group for focus.
 */
using System;
using UnityEngine;

public class UISimpleTab : MonoBehaviour
{
	[SerializeField] UISimpleTabGroup 	mGroup;
	[SerializeField] bool 				mDefault;
	[SerializeField] bool 				mIsOn = false;
	[SerializeField] string 			mActiveSprite = string.Empty;
	[SerializeField] string				mDeactiveSprite = string.Empty;
	[SerializeField] UISprite			mSprite;
	[SerializeField] UILabel			mLabel;
	[SerializeField, HideInInspector] Color32 mActiveFontColor = new Color32(255, 255, 255, 255);
	[SerializeField, HideInInspector] Color32 mInactiveFontColor = new Color32(132, 130, 166, 255);
	[SerializeField] GameObject			mContent;

	UIAtlas 				mCachedAtlas;

	public Action<bool> 	onTabChange;

	public UISimpleTabGroup Group
	{
		get { return mGroup; }
	}

	public bool IsDefault
	{
		get { return mDefault; }
	}

	void Awake()
	{
		if(null != mGroup)	mGroup.AddTab(this);
	}

	public void Start()
	{
		// The serialized sprite and label are replaced by the first ones found in the children.
		// The sprite's atlas is cached so it can be put back after being cleared.
		mSprite = GetComponentInChildren<UISprite>();
		mLabel = GetComponentInChildren<UILabel>();
		if(null != mSprite)
		{
			mCachedAtlas = mSprite.atlas;
		}
	}
	
	public void OnDestroy()
	{
		mGroup.RemoveTab(this);
	}

	public void OnTabChange(bool isOn)
	{
		mIsOn = isOn;

		if(null != mSprite)
		{
			float alpha = 0;
			string spriteName = isOn? mActiveSprite : mDeactiveSprite;
			// An empty sprite name for this state clears the atlas and fades the sprite to alpha
			// 0, so nothing shows. Otherwise the cached atlas is restored and the sprite fades to
			// 1.
			if(string.IsNullOrEmpty(spriteName))
			{
				mSprite.atlas = null;
				mSprite.spriteName = string.Empty;
				alpha = 0;
			}
			else
			{
				mSprite.atlas = mCachedAtlas;
				mSprite.spriteName = spriteName;
				alpha = 1;
			}

			NGUITweenerExtension.Begin(gameObject, ()=>{ return mSprite.alpha; }, (x)=>{ mSprite.alpha = x; }, alpha, 0.2f);
		}

		if(null != mLabel)
		{
			mLabel.color = isOn? mActiveFontColor : mInactiveFontColor;
		}

		if(null != mContent)	mContent.SetActive(isOn);

		if(null != onTabChange)	onTabChange(isOn);
	}

	protected virtual void OnClick()
	{
		if(!mIsOn)
		{
			mGroup.SetFocus(this);
		}
	}
}
