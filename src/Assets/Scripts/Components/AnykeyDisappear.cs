/*
 * Hides its object, or hands it to onDisappear, when the user clicks or presses anywhere outside
 * it. While enabled it installs its handler in NGUI's static UICamera.onClick or onPress slot,
 * replacing whatever was there, and on disable it clears the slot only if the slot still holds
 * this handler.
 */
using System;
using UnityEngine;

public class AnykeyDisappear : MonoBehaviour
{
	public Action<GameObject> onDisappear = null;

	public enum ETriggerType
	{
		PressDown,
		PressUp,
		Click,
	}

	[SerializeField]
	ETriggerType mTriggerType = ETriggerType.Click;

	public ETriggerType TriggerType
	{
		get{ return mTriggerType; }
		// Changing the type moves the handler between the click and press slots.
		set
		{
			if(value != mTriggerType)
			{
				RemoveListner();
				mTriggerType = value;
				AddListner();
			}
		}
	}

	void OnEnable()
	{
		AddListner();
	}

	void OnDisable()
	{
		RemoveListner();
	}

	void AddListner()
	{
		if(TriggerType == ETriggerType.Click)
		{
			UICamera.onClick = OnClick;
		}
		else if(TriggerType == ETriggerType.PressUp || TriggerType == ETriggerType.PressDown)
		{
			UICamera.onPress = OnPress;
		}
	}

	void RemoveListner()
	{
		if(TriggerType == ETriggerType.Click && UICamera.onClick == OnClick)
		{
			UICamera.onClick = null;
		}
		else if(TriggerType == ETriggerType.PressUp || TriggerType == ETriggerType.PressDown)
		{
			if(UICamera.onPress == OnPress)
			{
				UICamera.onPress = null;
			}
		}
	}

	void OnClick(GameObject go)
	{
		// Hits on this object or any of its descendants are ignored, so only input elsewhere
		// dismisses it.
		if(go.transform.IsChildOf(gameObject.transform))
		{
			return;
		}
		
		if (null != onDisappear)
		{
			onDisappear(gameObject);
		}
		else
		{
			gameObject.gameObject.SetActive(false);
		}
	}

	void OnPress(GameObject go, bool state)
	{
		if(go.transform.IsChildOf(gameObject.transform))
		{
			return;
		}
		
		// state is true on press and false on release; only the edge that matches TriggerType goes
		// on.
		if(state && TriggerType != ETriggerType.PressDown)
		{
			return;
		}
		
		if(!state && TriggerType != ETriggerType.PressUp)
		{
			return;
		}
		
		if (null != onDisappear)
		{
			onDisappear(gameObject);
		}
		else
		{
			gameObject.gameObject.SetActive(false);
		}
	}
}
