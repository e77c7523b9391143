/*
 * Handles Escape outside a match by asking the player to confirm quitting. With the QuickSDK
 * publisher the SDK's own exit dialog is used when the channel has one, otherwise a yes/no
 * notification calls the SDK exit, and OnExitSuccess, subscribed in Start, ends the game through
 * the SDK; other publishers quit the application from the notification's OK callback.
 */
using UnityEngine;

public class GameExit : MonoBehaviour
{
	void Start()
	{
        if (Defines.Publisher == EPublisher.QUICKSDK)
        {
            Events.Subscribe(EventEnum.OnExitSuccess, OnExitSuccess);
        }
	}

	
	void Update()
	{
		if (   Input.GetKeyDown(KeyCode.Escape)
			&& !Matchup.inGame
			)
		{
			Invoke();
		}
	}

	/// <summary>
	/// Cached so the same delegate instance is handed to the notification each time.
	/// </summary>
	static Delegates.Callback1 mConfirmQuitCallback;
	static void OnConfirmQuit(object data)
	{
        if (Defines.Publisher == EPublisher.QUICKSDK)
        {
            quicksdk.QuickSDK.getInstance().exitGame();
        }
        else
        {
            Application.Quit();
        }
	}

    void OnExitSuccess()
    {
        if (Defines.Publisher == EPublisher.QUICKSDK)
        {
            Debug.Log("QuickSDK exitGame");
            quicksdk.QuickSDK.getInstance().exitGame();
        }
        else
        {
            Debug.Log("Application Quit");
            Application.Quit();
        }
    }


	public static void Invoke()
	{
        if (Defines.Publisher == EPublisher.QUICKSDK)
        {
            if (quicksdk.QuickSDK.getInstance().isChannelHasExitDialog())
            {
                quicksdk.QuickSDK.getInstance().exit();
            }
            else
            {
                Notification.Show(GameUtility.Bold(Localization2.Get("app_exit_confirm")), Notification.Options.YesNo);
                Notification.SetCallbackOK((data) =>
                {
                    {
                        quicksdk.QuickSDK.getInstance().exit();
                    }
                }, null);
                
            }
        }
        else
        {
            // Escape while the notification is visible hides it instead of opening another, so a
            // second press dismisses the prompt.
            if (Notification.instance != null && Notification.instance.gameObject.activeSelf)
            {
                Notification.Hide();
                return;
            }

            Notification.Show(GameUtility.Bold(Localization2.Get("app_exit_confirm")), Notification.Options.YesNo);
            if (mConfirmQuitCallback == null)
            {

                mConfirmQuitCallback = OnConfirmQuit;
            }
            
            Notification.SetCallbackOK(mConfirmQuitCallback, null);
        }
	}
}
