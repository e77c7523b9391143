/*
 * Starts the logo animation on the first frame and counts real time. After one second it hides the
 * logo and starts login, then disables itself so Update stops running. For the QuickSDK publisher
 * it instead activates the SDK handle object and polls QuickSDKHandler.Useable each frame, logging
 * in only once that is true.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtocolDefine;

public class VerifyAndLaunch : MonoBehaviour
{
	public const string version = "1.1.50";
    public static Dictionary<int, string> subVersion = new Dictionary<int, string> {
        { 14, ".1" },
    };

    private const float wait = 1f;

    public UISpriteAnimation logoAnimation;
    public AudioSource logoSfx;
    public GameObject mQuickSDKHandle;

    private float mTimer;
    private bool mAnimationStarted;
    private bool mQuickSDKInitializing;
    private bool mVerified = true;
    
	void Start ()
	{
        mTimer = 0f;
	}
	
	void Update ()
	{
        if (!mAnimationStarted)
        {
            mAnimationStarted = true;

            if (logoAnimation != null)
            {
                logoAnimation.enabled = true;

                logoAnimation.Play();
            }
        }

        mTimer += RealTime.deltaTime;

        if(Defines.Publisher==EPublisher.QUICKSDK)
        {
            // The initializing flag stops the handle from being activated again on later frames
            // while the SDK is still becoming usable.
            if(mVerified && mTimer >= wait && !mQuickSDKInitializing)
            {
                Login.HideLogo();
                mQuickSDKHandle.gameObject.SetActive(true);
                mQuickSDKInitializing = true;
            }

            if(mQuickSDKInitializing && QuickSDKHandler.Useable)
            {
                Login.TryLogin();
                this.enabled = false;
                mQuickSDKInitializing = false;
            }
        }
        else
        {
            if (mVerified && mTimer >= wait)
            {
                Login.HideLogo();
                Login.TryLogin();
                this.enabled = false;
            }
        }
	}
}
