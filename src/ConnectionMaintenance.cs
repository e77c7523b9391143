/*
 * Returns the game to the Start scene when the forward server connection drops or the account
 * changes. Start hooks the disconnect callback and, only for the QUICKSDK publisher, the logout
 * and account-change events. A disconnect shows a notice first, and the scene reloads once it is
 * confirmed. Logout closes the connection and clears the local account before reloading, and it
 * destroys any object tagged stable.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConnectionMaintenance : MonoBehaviour
{
	void Start()
	{
		Servers.Forward.OnDisconnect = OnDisconnectForward;

		if (Defines.Publisher == EPublisher.QUICKSDK)
		{
			Events.Subscribe(EventEnum.OnLogoutSuccess, Logout);
			Events.Subscribe<quicksdk.UserInfo>(EventEnum.OnChangeAccountSuccess, ChangeRole);
		}
	}

	void OnDisconnectForward()
	{
		if( CameraController.main != null )
			CameraController.main.enabled = false;
		Notification.Show( GameUtility.Bold( Localization2.Get("disconnection") ) );
		Notification.SetCallbackOK( OnNotificationConfirmed );
	}

	void OnNotificationConfirmed( object data )
	{
		SceneManager.LoadScene( "Start" );

		GameObject obj = GameObject.FindGameObjectWithTag("stable");
		if( obj != null )
		{
			DestroyImmediate( obj );
		}
	}
		
	public void Logout()
	{
		Servers.Forward.Close( false );
		LocalAccount.SetID( 0 );
		LocalAccount.ClearCacheUserInfo();

		SceneManager.LoadScene( "Start" );

		GameObject obj = GameObject.FindGameObjectWithTag("stable");
		if( obj != null )
		{
			DestroyImmediate( obj );
		}
	}
		
	public void ChangeRole( quicksdk.UserInfo userInfo )
	{
		Logout();
		LocalAccount.CacheUserInfo( userInfo );
		PlayerPrefs.SetString("username", userInfo.userName );

		// By this point Logout has already queued the Start scene, and the new user info and
		// username are stored.
		Login.TryLogin();
		Debug.Log("ChangeRole();");
	}

}
