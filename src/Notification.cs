/*
 * Shows a single modal popup instance with a message and up to two buttons. Show stores the text
 * statically, then reuses the live instance (clearing its callbacks) or instantiates the prefab
 * from Resources, and lays out the buttons. Callers then register callbacks or call
 * CheckNeedShowAgain on that instance. TransitionIn slides the window in and disables UIEffect.
 * TransitionOut slides the window toward hidePosition1 and re-enables UIEffect, and Update
 * deactivates the object once the window passes hidePosition2.
 */
using UnityEngine;
using System;

public partial class Notification : UISystem
{
	private static Notification mInstance;
	
	public UILabel content;
	public UISprite background;

	public Transform window;

	public float hidePosition1 = 0.0f;
	public float hidePosition2 = 0.0f;
	
	public GameObject buttonOK;
	public GameObject buttonCancel;
	
	public Toggle disablingControl;

	static string mContentString;
	
	object mUserdataOK, mUserdataClose;
	Delegates.Callback1 mCallbackOK, mCallbackClose;

	private bool mAllowDisabling;
	private string mKey;

	public static event Delegates.Void eventOK;

	public static Notification instance { get { return mInstance; } }

	private void Awake()
	{
		// The "don't show again" checkbox stays hidden until CheckNeedShowAgain enables it.
		mAllowDisabling = false;
		disablingControl.gameObject.SetActive(false);
	}
	
	private void Start()
	{
		background.width = FixedScreen.width;

		TransitionIn();
	}
	
	private bool mHiding;

	void Update()
	{
		if (mHiding)
		{
			// Runs only during the hide animation; the object deactivates once the window rises
			// past hidePosition2.
			if (window.localPosition.y > hidePosition2)
			{
				gameObject.SetActive(false);
			}
		}
	}

	private void OnDestroy()
	{
		mInstance = null;
	}

	// 버튼이 눌렸을 때 발생하는 메소드입니다. -UIWidget 참조
	public void OnButtonOK()
	{
		if (mAllowDisabling && disablingControl.value)
		{
			// Storing 1 under mKey makes a later CheckNeedShowAgain with the same key skip this
			// popup.
			PlayerPrefs.SetInt(mKey, 1);
		}
		
		// The static eventOK fires before Remove; the per-instance OK callback fires after it.
		if (eventOK != null) eventOK();
		
		Remove();
		if (mCallbackOK != null) mCallbackOK(mUserdataOK);
	}
	
	public void OnButtonClose()
	{
		Remove();
		if (mCallbackClose != null) mCallbackClose(mUserdataClose);
	}
	
	// Notification이 나올 때 애니메이션 초기 설정입니다.
	protected override void TransitionIn()
	{
		content.text = mContentString;
		
		background.alpha = 0;
		TweenAlpha.Begin(background.gameObject, 0.4f, 0.5f);
		
		// The window starts at y 276 and OscillatePosition moves it to the origin.
		window.localPosition = new Vector3(0, 276, 0);
		OscillatePosition.Begin(window.gameObject, Vector3.zero, Vector3.zero);
		
		mHiding = false;
		
		if (UIEffect.instance)
		{
			UIEffect.instance.gameObject.SetActive(false);
		}
	}
	
	// Notification이 사라질 때 애니매이션 초기 설정입니다.
	protected override void TransitionOut()
	{
		// Clears every eventOK subscriber, so a subscription lasts for a single popup.
		eventOK = null;
		
		mHiding = true;
		
		TweenAlpha.Begin(background.gameObject, 0.2f, 0.0f);
		OscillatePosition.Begin(window.gameObject, new Vector3(0, hidePosition1, 0), Vector3.zero);
		
		if (UIEffect.instance)
		{
			UIEffect.instance.gameObject.SetActive(true);
		}
	}
	
	// 화면에 알림창을 띄웁니다, 알림창의 프리팹이 있을때는 그곳에 문자열을 바꾸고, 없을 땐 새로 만듭니다.
	public static void Show(string contentString, int buttons = 2)
	{
		// Kept static so that a newly instantiated instance can read it in TransitionIn, which
		// Start calls.
		mContentString = contentString;
		
		if (mInstance)
		{
			mInstance.mCallbackOK = null;
			mInstance.mCallbackClose = null;
			mInstance.mUserdataOK = null;
			mInstance.mUserdataClose = null;
			
			mInstance.gameObject.SetActive(true);
			mInstance.TransitionIn();
			mInstance.mAllowDisabling = false;
			mInstance.disablingControl.gameObject.SetActive(false);
		}
		else
		{
			// A new instance runs Awake and Start on its own, which hide the checkbox and call
			// TransitionIn.
			mInstance = (Instantiate(Resources.Load("Templates/Common/NotificationPanel")) as GameObject).GetComponent<Notification>();
		}

		SetButtonLayout(buttons);
	}
	
	// 알림창을 숨깁니다.
	public static void Hide()
	{
		if (mInstance != null)
		{
			mInstance.Remove();
		}
	}
	
	// 알림창에서 확인 버튼이 눌렀을 때 발생하는 이벤트를 등록합니다.
	// 만약 확인 버튼이 눌리지 않아도 팝업이 삭제된다면 SetCallbackClose를 호출해 등록합니다.
	public static void SetCallbackOK(Delegates.Callback1 callback, object data = null)
	{
		if (mInstance)
		{
			mInstance.mCallbackOK = callback;
			mInstance.mUserdataOK = data;
		}
	}
	
	// 알림창이 닫혔을 때 발생하는 이벤트를 등록합니다.
	public static void SetCallbackClose(Delegates.Callback1 callback, object data = null)
	{
		if (mInstance)
		{
			mInstance.mCallbackClose = callback;
			mInstance.mUserdataClose = data;
		}
	}
	
	// 버튼 형식을 알림 프리팹에 있는 리소스로 만든다.
	public static void SetButtonLayout(int num)
	{
		if (mInstance)
		{
			mInstance.buttonOK.SetActive(num > 0);
			mInstance.buttonCancel.SetActive(num > 1);
			
			Vector3 pos = mInstance.buttonOK.transform.localPosition;

			// With one button, OK is centred at x 0 and Cancel is hidden. With two, OK sits at 184
			// and Cancel at -184. Zero hides both.
			pos.x = (num <= 1) ? 0.0f : 184.0f;
			mInstance.buttonOK.transform.localPosition = pos;
			pos.x = -184.0f;
			mInstance.buttonCancel.transform.localPosition = pos;
		}
	}

	public static void CheckNeedShowAgain(string key)
	{
		if (mInstance)
		{
			int needToSkip = PlayerPrefs.GetInt(key, 0);
			// If the key was already stored, the popup confirms itself at once, running eventOK
			// and the OK callback, then deactivates without animating out.
			if (needToSkip > 0)
			{
				mInstance.OnButtonOK();
				mInstance.gameObject.SetActive(false);	
			}
			else
			{
				mInstance.mAllowDisabling = true;
				mInstance.mKey = key;
				// Both buttons are activated but not re-positioned, so they keep the layout set by
				// Show.
				mInstance.buttonOK.SetActive(true);
				mInstance.buttonCancel.SetActive(true);
				
				mInstance.disablingControl.gameObject.SetActive(true);
			}
		}
	}
}
