using UnityEngine;
using Object = UnityEngine.Object;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using quicksdk;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using UnityEngine.Purchasing.Security;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class Login : MonoBehaviour
{
	public enum Status
	{
		Nothing,
		Verifying,
		ConnectingForward,
		Queueing,
		Loading,
		Completed
	};
	const float timeoutDuration = 30f;

	static Login mInstance;
	
	#region Head

	[Header("Logo")]
	public UITexture logo;
	
	public GameObject [] splashScreen;

	public float[] splashPause;

	#endregion
	#region Root

	[Header("Root")]
	public Transform root;

	#endregion
	#region Asset Bundle

	[Header("Asset Bundle")]
	public GameObject assetBundleRoot;
	
	public UILabel assetBundleProgress;
	
	public UILabel assetBundleTotal;
	
	public UILabel assetBundleDownloaded;
	
	#endregion
	#region Entrance
	
	[Header("Entrance")]	
	public Transform entranceRoot;
	
	public UIWidget userInterFace;
	
	public UIButton2 buttonEnterGame;
	
	public UILabel versionLabel;
	
	#endregion
	#region CreateRole
	
	[Header("CreateRole")]
	public Transform createRoleRoot;

	public UIButton2 buttonCreate;
	
	public UIInput username;

	#endregion
	#region ServerList

	[Header("ServerList")]
	public Transform serverListRoot;
	
	public UISprite serverState;
	
	public UILabel serverName;

	#endregion
	
	private string mDownloadUrl = string.Empty;
	
	private string mVersion = string.Empty;
	
	private string mChannelVersion = string.Empty;
	
	private string mChannelUID = string.Empty;

	private bool mRoleExist;

	private UserInfo mUserInfo;
	
	private int mChannelID;
	
	private static Status mLoginStatus = Status.Nothing;

	private float mStatusTime;
	
	private bool mAssetbundleReady = false;

	private static bool mTryLogin = false;

	public static Login Instance
	{
		get
		{
			return mInstance;
		}
	}

	public static Status status
	{
		get
		{
			return mLoginStatus;
		}
	}

	void Awake()
	{
		Environment.Instance.ReadArguments();
	}

	void OnDestroy() {
		ChangeStatus(Status.Nothing);
		mInstance = null;
		if (Defines.Publisher == EPublisher.Google_APPLE) {
		}
	}

	void OnEnable() {
		if (Defines.Publisher == EPublisher.Google_APPLE) {
		}
	}

	void Start()
	{
		mInstance = this;
		
		ChangeStatus(Status.Nothing);

		Coroutines.Append(gameObject, this.ProcessSplashScreens(), "Splash", Coroutines.UpdateMode.Update);

		root.gameObject.SetActive(false);
		entranceRoot.gameObject.SetActive(false);
		userInterFace.gameObject.SetActive(false);
		createRoleRoot.gameObject.SetActive(false);
		serverListRoot.gameObject.SetActive(false);
		
		versionLabel.text = Localization2.Get("app_version") + "1.1.50";
		username.defaultText = Localization2.Get("input_username");

		assetBundleRoot.SetActive(true);
		Coroutines.Append(gameObject, this.AssetBundleSync(), "Assetbundle", Coroutines.UpdateMode.Update);
		
		// messages
		// login
		Servers.Login.Subscribe(UserMessage.VersionVerification,OnMsgVersionVerification);
		Servers.Login.Subscribe(UserMessage.AccountCheckExist,OnMsgAccountCheckExist);
		Servers.Login.Subscribe(UserMessage.AccountLogin,OnMsgAccountLogin);
		Servers.Login.Subscribe(UserMessage.AccountNameValidate,OnMsgAccountNameValidate);
		Servers.Login.Subscribe(UserMessage.AccountTransmit,OnMsgAccountTransmit);
		
		Servers.Forward.Subscribe(UserMessage.AccountLoad,OnMsgAccountLoad);
		Servers.Forward.Subscribe(UserMessage.AccountPrepare,OnMsgAccountPrepare);
		
		// events
		Events.Subscribe(EventEnum.ConnectFailed, OnConnectFailed);
		Events.Subscribe(EventEnum.LoginServerListLoad, OnServerListLoad);
		
		entranceRoot.gameObject.SetActive(false);

		if (Defines.Publisher == EPublisher.QUICKSDK) {
			Events.Subscribe(EventEnum.Login, DoLogin);
			Events.Subscribe<UserInfo>(EventEnum.OnLoginSuccess, OnQuickSDKLoginSuccess);
		} else if (Defines.Publisher == EPublisher.QQ_HALL) {
			Events.Subscribe(EventEnum.OnLoginSuccess, OnQQHallLoginSuccess);
		} else if (Defines.Publisher == EPublisher.Google_APPLE) {
			Events.Subscribe(EventEnum.OnLoginSuccess, OnGoogleAppleLoginSuccess);
		} else if (Defines.Publisher == EPublisher.Amazon) {
			Events.Subscribe(EventEnum.OnLoginSuccess, OnAmazonLoginSuccess);
		}
	}

	void Update()
	{
		if (mAssetbundleReady) {
			if (status != Status.Nothing && status != Status.Queueing && RealTime.time - mStatusTime > timeoutDuration) {
				mLoginStatus = Status.Nothing;
				
				Notification.Show(Localization2.Get("login_timeout"), Notification.Type.NormalOk);
				Notification.SetCallbackOK(OnCancelLogin);
			}
			
			if (mTryLogin && status == Status.Nothing) {
				DoLogin();
			}
		}
	}

	IEnumerable ProcessSplashScreens()
	{
		foreach (GameObject go in this.splashScreen) {
			go.SetActive(false);
		}
		
		int index = 0;
		
		foreach (GameObject go in this.splashScreen) {
			go.SetActive(true);
			
			go.GetComponent<UIRect>().alpha = 0f;
			TweenAlpha.Begin(go, 0.3f, 1f);

			yield return CoroutineUtils.Wait(this.splashPause[index]);

			if (index < this.splashScreen.Length - 1) {
				TweenAlpha.Begin(go, 0.3f, 0f);

				yield return CoroutineUtils.Wait(0.3f);
			}

			++index;
		}
		
		for (int i = 0; i < index - 1; ++i) {
			splashScreen[i].SetActive(false);
		}
	}

	IEnumerable AssetBundleSync()
	{
		this.assetBundleRoot.SetActive(true);

		ABM.StartUp();
		yield return ABM.CheckVersion();
		var downloads = ABM.downloadInfo;

		if (ABM.versionStatus != ABM.VersionStatus.Failed && downloads.mTotalSize > 0) {
			while (!downloads.mFinished) {
				if (!ABM.TickDownload()) {
					break;
				}

				this.assetBundleDownloaded.text = GameUtility.Italic((downloads.mTotalDownloaded / 1024).ToString("N0") + "KB");
				this.assetBundleTotal.text = GameUtility.Italic((downloads.mTotalSize / 1024).ToString("N0") + "KB");

				float percent = (float)downloads.mTotalDownloaded / (float)downloads.mTotalSize;
				this.assetBundleProgress.text = GameUtility.Italic((100f * percent).ToString("0.0") + "%");

				yield return 0;
			}
		}

		if (ABM.versionStatus == ABM.VersionStatus.Failed) {
			Debug.Log("asset bundle error");
			this.assetBundleProgress.text = "[i]error[-]";
		} else {
			ABM.FinishDownload();
			Debug.Log("asset bundle ready");
			this.assetBundleDownloaded.text = GameUtility.Italic((downloads.mTotalDownloaded / 1024).ToString("N0") + "KB");
			this.assetBundleTotal.text = GameUtility.Italic((downloads.mTotalSize / 1024).ToString("N0") + "KB");

			Table.LoadAll();

			GlobalSettings.LoadPreferences();

			yield return CoroutineUtils.Wait(1.5f);
					
			TweenAlpha.Begin(this.assetBundleRoot, 0.5f, 0f);

			yield return CoroutineUtils.Wait(0.5f);

			this.assetBundleRoot.SetActive(false);

			this.mAssetbundleReady = true;

			UpdateCurrentServer();
		}
	}
				
	void OnCancelLogin(object data)
	{
		Application.Quit();
	}

	public static void TryLogin()
	{
		mTryLogin = true;
	}

	public static void HideLogo()
	{
		mInstance.logo.gameObject.SetActive(false);
		mInstance.userInterFace.gameObject.SetActive(false);
	}

	public static void SetUserInfo(UserInfo userInfo) {
		mInstance.mUserInfo = userInfo;
		mInstance.mChannelID = QuickSDK.getInstance().channelType();
		mInstance.mChannelUID = QuickSDK.getInstance().userId();
	}

	void DoLogin() {

		UnityEngine.Debug.Log(string.Format("DoLogin()."));

		if (Defines.Publisher == EPublisher.QUICKSDK) {
			if (!LocalAccount.ReadCacheUserInfo(ref mUserInfo, ref mChannelID, ref mChannelUID)) {
				QuickSDK.getInstance().login();
			} else {
				Debug.Log("OnQuickSDKChangeAccountSuccess");
				string text = string.Format("id: {0},\nuser name: {1}", mUserInfo.uid, mUserInfo.userName);
				Debug.Log(text);

				mChannelID = QuickSDK.getInstance().channelType();
				
				mChannelVersion = QuickSDK.getInstance().channelVersion();
				if (VerifyAndLaunch.subVersion.ContainsKey(mChannelID))
				{
					mChannelVersion += VerifyAndLaunch.subVersion[mChannelID];
				}
				
				mChannelUID = QuickSDK.getInstance().userId();
				Debug.Log(string.Format("channel id is {0}, quick uid is {1}, channel uid is {2}.", mChannelID, mUserInfo.uid, mChannelUID));
				
				if (string.IsNullOrEmpty(mChannelUID)) {
					Debug.Log("TryLogin");
					
					TryLogin();
					return;
				} else {
					userInterFace.gameObject.SetActive(true);
					buttonEnterGame.gameObject.SetActive(true);
				}
			}
        } else if (Defines.Publisher == EPublisher.QQ_HALL) {
            LocalQQHall qqHall = LocalQQHall.Instance;
            qqHall.RequestQQProfile();
        } else if (Defines.Publisher == EPublisher.Google_APPLE) {
            PlayGamesPlatform.Activate();
            if (!Social.localUser.authenticated) {
                Social.localUser.Authenticate((bool success) =>
                {
                    if (success)
                    {
                        Events.Invoke(EventEnum.OnLoginSuccess);
                    }
                    else
                    {
                        Debug.LogError("Authentication failed.");
                    }
                });
            } else {
                Events.Invoke(EventEnum.OnLoginSuccess);
            }
		} else if (Defines.Publisher == EPublisher.Amazon) {
		} else {
			OnBtnEnterGameClick();
		}
		mTryLogin = false;
	}

	void VersionVerify()
	{
		Servers.Login.OnConnect = OnVersionVerifyConnectLogin;
		Servers.Login.Open();
	}

	public void UpdateCurrentServer()
	{
		LocalServers.ServerData current = LocalServers.ServerData.Selected;
		if(current != null)
		{
			this.serverState.spriteName = LoginServerItem.GetStatuSprite(current.status);
			this.serverName.text = current.ToString();
		}
		else
		{
			this.serverState.spriteName = LoginServerItem.GetStatuSprite(ServerStatus.off);
			this.serverName.text = "--";
		}
	}
	
	#region Role Create

	void ShowCreateRole(bool value)
	{
		this.username.defaultText = Localization2.Get("input_username");
		this.createRoleRoot.gameObject.SetActive(value);
		this.entranceRoot.gameObject.SetActive(!value);
		
		if (Defines.Publisher == EPublisher.Default) {
			if (value) {
				string name = PlayerPrefs.GetString("username");
				if (name != null && name.Length > 0) {
					this.username.value = name;
				}
			}
		}
	}

	public void OnBtnCreateRoleClick()
	{
		if(string.IsNullOrEmpty(this.username.value))
		{
			return;
		}
		if (BotName.Overlap(this.username.value)) {
			Notification.Show(Localization2.GetBold("login_role_name_exist"), Notification.Type.NormalOk);
			return;
		}
		if (Censorship.ContainsCensoredWord(this.username.value))
		{
			Notification.Show(Localization2.GetBold("username_censored"), Notification.Type.NormalOk);
			return;
		}
		
		Debug.Log(string.Format("OnBtnCreateRoleClick()."));
		this.userInterFace.gameObject.SetActive(false);

		if (Defines.Publisher == EPublisher.QUICKSDK) {
			if (!Servers.Login.Connected) {
				Servers.Login.OnConnect = RequestAccountNameValidate;
				Servers.Login.Open();
			} else {
				RequestAccountNameValidate();
			}
		} else if (Defines.Publisher == EPublisher.Google_APPLE) {
			if (!Servers.Login.Connected) {
				Servers.Login.OnConnect = RequestAccountNameValidate;
				Servers.Login.Open();
			} else {
				RequestAccountNameValidate();
			}
		} else if (Defines.Publisher == EPublisher.Amazon) {
			if (!Servers.Login.Connected) {
				Servers.Login.OnConnect = RequestAccountNameValidate;
				Servers.Login.Open();
			} else {
				RequestAccountNameValidate();
			}
		} else {
			if (!Servers.Login.Connected) {
				Servers.Login.OnConnect = RequestLogin;
				Servers.Login.Open();
			} else {
				RequestLogin();
			}
			
			PlayerPrefs.SetString("username", this.username.value);
		}
		this.buttonCreate.isEnabled = false;
	}
	#endregion
	#region ServerList
	
	public void OnBtnChangeServerClick()
	{
		LoginServerList root = serverListRoot.GetComponent<LoginServerList>();
		if (null != root ) { 
			root.Show();
		} else {
			this.serverListRoot.gameObject.SetActive(true);
		}
	}
	#endregion
	#region Entrance

	public void OnBtnEnterGameClick()
	{
		// connect to server;
		LocalServers.ServerData server = LocalServers.ServerData.Selected;
		
		if(server == null)
		{
			server = new LocalServers.ServerData();
			server.ip = Servers.Login.mIP;
			server.port = Servers.Login.mPort;
		} else {
			bool canEnterServer = true;	
			var msg = string.Empty;	
			
			if(server.status == ServerStatus.full) {
				canEnterServer = false;
				msg = Localization2.Get ("login_tips_full");
			} else if (server.status == ServerStatus.off) {
				canEnterServer = false;
				msg = Localization2.Get ("login_tips_off");
			}
			
			if (!canEnterServer) {
				Notification.Show(msg, Notification.Type.NormalOkCancel);
				Notification.SetCallbackOK(x => {return;}, null);
				return;
			}
		}
		
		if (Defines.Publisher == EPublisher.QUICKSDK)
		{
			LocalAccount.mServerName = server.name;
		}
		
		Servers.Login.Initialize(server.ip, server.port);
		VersionVerify();
		this.userInterFace.gameObject.SetActive(false);
	}

	public void OnQuickSDKLoginSuccess(UserInfo userInfo) {
		Debug.Log("OnQuickSDKLoginSuccess");
		string text = string.Format("id: {0},\nuser name: {1}", userInfo.uid, userInfo.userName);
 		Debug.Log(text);

 		mUserInfo = userInfo;

		mChannelID = QuickSDK.getInstance().channelType();
		mChannelVersion = QuickSDK.getInstance().channelVersion();
		if (VerifyAndLaunch.subVersion.ContainsKey(mChannelID))
		{
			mChannelVersion += VerifyAndLaunch.subVersion[mChannelID];
		}
		mChannelUID = QuickSDK.getInstance().userId();
		Debug.Log(string.Format("channel id is {0}, quick uid is {1}, channel uid is {2}.", mChannelID, userInfo.uid, mChannelUID));
		
		if (string.IsNullOrEmpty(mChannelUID)) {
			Debug.Log("TryLogin");

			TryLogin();					
		} else {
			userInterFace.gameObject.SetActive(true);
			buttonEnterGame.gameObject.SetActive(true);

			OnBtnEnterGameClick();
		}
		
	}
	
	public void OnGoogleAppleLoginSuccess() {
		userInterFace.gameObject.SetActive(true);
		buttonEnterGame.gameObject.SetActive(true);
		OnBtnEnterGameClick();
	}
	
	public void OnAmazonLoginSuccess() {
		userInterFace.gameObject.SetActive(true);
		buttonEnterGame.gameObject.SetActive(true);
		OnBtnEnterGameClick();
	}
	
	public void OnQQHallLoginSuccess() {
		Debug.Log("OnQQHallLoginSuccess");
		OnBtnEnterGameClick();
	}

	#endregion

	#region Event Callbacks

	void OnServerListLoad()
	{
		UpdateCurrentServer();
	}
	
	void OnConnectFailed()
	{
		userInterFace.gameObject.SetActive(true);
	}

	#endregion
	#region Network Callbacks

	// login
	void OnVersionVerifyConnectLogin()
	{
		NetPacket packet = NetPacket.Create(UserMessage.VersionVerification);
		packet.Push((int)Application.platform);
		packet.Push(mChannelID);
		packet.Push(mChannelVersion);
		Servers.Login.Send(packet);
	}
	
	void OnMsgVersionVerification(BinaryReader br)
	{
		mVersion = br.ReadString(UTF8Encoding.ASCII);
		mDownloadUrl = br.ReadString(UTF8Encoding.ASCII);
		if(mVersion == "1.1.50") {
			if (Defines.Publisher == EPublisher.QUICKSDK) {
				RequestAccountCheckExist();
			} else if (Defines.Publisher == EPublisher.Google_APPLE) {
				RequestAccountCheckExist();
			} else if (Defines.Publisher == EPublisher.QQ_HALL) {
				RequestAccountCheckExist();
			} else if (Defines.Publisher == EPublisher.Amazon) {
				RequestAccountCheckExist();
			} else {
				ShowCreateRole(true);
			}
		} else {
			Servers.Login.Close(false);
			Notification.Show(Localization2.Get("version_failed"), Notification.Type.NormalOkCancel);
			Notification.SetCallbackOK(OnVersionFailedButtonOK);
			Notification.SetCallbackClose(OnVersionFailedButtonCancel);
		}
	}
	
	void OnMsgAccountCheckExist(BinaryReader br)
	{
		short result = br.ReadInt16();
		mRoleExist = result == 1;
		
		Debug.Log(string.Format("OnMsgAccountCheckExist, result is {0}", mRoleExist ? "exist" : "not exist"));
		
		if (mRoleExist) {
			RequestLogin();
		} else {
			LocalServers.ServerData server = LocalServers.ServerData.Selected;
			Debug.Log (string.Format("Server: {0}, {1}", server, server != null ? server.ip : "0.0.0.0"));
			if (server != null && server.status == ServerStatus.stopRegister) {
				string msg = Localization2.Get("login_tips_stop_register");
				Notification.Show(msg, Notification.Type.NormalOkCancel);
                Notification.SetCallbackOK(x => {return;}, null);
				userInterFace.gameObject.SetActive(true);
			} else {
                if (Defines.Publisher == EPublisher.QUICKSDK || Defines.Publisher == EPublisher.QQ_HALL) {
                    if (!Servers.Login.Connected) {
                        Servers.Login.OnConnect = RequestLogin;
                        Servers.Login.Open();
                    } else {
                        RequestLogin();
                    }
                } else if (Defines.Publisher == EPublisher.Google_APPLE) {
                    if (!Servers.Login.Connected) {
                        Servers.Login.OnConnect = RequestLogin;
                        Servers.Login.Open();
                    } else {
                        RequestLogin();
                    }
                } else if (Defines.Publisher == EPublisher.Amazon) {
                    if (!Servers.Login.Connected) {
                        Servers.Login.OnConnect = RequestLogin;
                        Servers.Login.Open();
                    } else {
                        RequestLogin();
                    }
				} else {
					ShowCreateRole(true);
				}
			}
		}
	}

	void OnMsgAccountLogin(BinaryReader br)
	{
		var result = br.ReadInt16();
		if (result == (short)LoginResult.Banned) {
			Popup.Show(Localization2.Get("login_banned"));
			buttonEnterGame.isEnabled = true;
			return;
		}
	}
	
	void OnMsgAccountNameValidate(BinaryReader br)
	{
		var result = br.ReadUInt16();
		if (result == 3) {
			Popup.Show(Localization2.Get("login_role_name_exist"));
			buttonCreate.isEnabled = true;
		} else {
			RequestLogin();
		}
	}

	void OnMsgAccountTransmit(BinaryReader br)
	{
		ChangeStatus(Status.ConnectingForward);
		
		Servers.Login.Close(false);
		
		LocalAccount.SetID(br.ReadInt32());
		string ip = br.ReadString(UTF8Encoding.ASCII);
		int port = br.ReadInt32();
		float time = br.ReadSingle();
		long serverSysTime = br.ReadInt64();
		Timer.SetGameServerTime(time);
		Timer.SetServerSysTime(serverSysTime);

		Servers.Forward.Initialize(ip, port);
        Servers.Forward.OnConnect = OnConnectedForward;
		Servers.Forward.Open();
	}
	
	void OnMsgAccountLoad(BinaryReader br)
	{
		ChangeStatus(Status.Loading);
		
		Debug.Log(string.Format("OnMsgAccountLoad()."));
		
		LocalAccount.Load(br);
		
		NetPacket packet = NetPacket.Create(UserMessage.AccountPrepare);
		string model = SystemInfo.deviceModel;
		string did = SystemInfo.deviceUniqueIdentifier;
		if (model.Length > 64) {
			model = model.Substring(0, 64);
		}
		if (did.Length > 64) {
			did = did.Substring(0, 64);
		}
		packet.Push(did, UTF8Encoding.ASCII);
		packet.Push(PublisherInformation.GetPublisher().ToString(), UTF8Encoding.ASCII);
		Servers.Forward.Send(packet);
	}
	
	void OnMsgAccountPrepare(BinaryReader br)
	{
		ChangeStatus(Status.Completed);
		
		Debug.Log(string.Format("OnMsgAccountPrepare()."));
		
		GameUtility.LoadLobbyLevel(true);
		
		if(LocalServers.ServerData.Selected != null) {
			LocalServers.SetLastServer(LocalServers.ServerData.Selected.zoneId);
		}
	}

	#endregion
	
	void OnVersionFailedButtonOK(object data)
	{
		if (mDownloadUrl.Contains("play.google.com")) {
			Application.OpenURL(mDownloadUrl);
		} else {
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("updateApplication", mDownloadUrl, this.mVersion, Localization2.Get("update_text"));
		}
	}

	void OnVersionFailedButtonCancel(object data)
	{
		Application.Quit();
	}
	
	void OnConnectedForward()
	{
		ChangeStatus(Status.Queueing);
		
		Debug.Log(string.Format("OnConnectedForward()."));
		
		RequestAccountInfo();
	}

	void RequestLoginAsGuest()
	{
		NetPacket packet = NetPacket.Create(UserMessage.GuestLogin);
		Servers.Login.Send(packet);
	}

	void RequestAccountCheckExist()
	{
		NetPacket packet = NetPacket.Create(UserMessage.AccountCheckExist);
		packet.Push(mChannelID);
		packet.Push(mChannelUID, UTF8Encoding.ASCII);
		Servers.Login.Send(packet);
	}
	
	void RequestAccountNameValidate()
	{
		NetPacket packet = NetPacket.Create(UserMessage.AccountNameValidate);
		if (Defines.Publisher == EPublisher.QUICKSDK) {
			packet.Push("noname", Encoding.Unicode);
		} else if (Defines.Publisher == EPublisher.Google_APPLE) {
			packet.Push("noname", Encoding.Unicode);
		} else if (Defines.Publisher == EPublisher.Amazon) {
			packet.Push("noname", Encoding.Unicode);
		} else {
			packet.Push(this.username.value, Encoding.Unicode);
		}
		Servers.Login.Send(packet);
		
		Debug.Log(string.Format("RequestAccountNameValidate."));
	}
	
	void RequestLogin()
	{
		if (Defines.Publisher == EPublisher.Default) {
			RequestLogin_Default(this.username.value);
		} else if (Defines.Publisher == EPublisher.QUICKSDK) {
			RequestLogin_Quick((EChannel)mChannelID, mChannelUID, mUserInfo.token);
		} else if (Defines.Publisher == EPublisher.QQ_HALL) {
			RequestLogin_QQHall(LocalQQHall.Instance.OpenID, LocalQQHall.Instance.QQPID, LocalQQHall.Instance.BlueVIPInfo.isBlueVip, LocalQQHall.Instance.BlueVIPInfo.isBlueSuperVip, LocalQQHall.Instance.BlueVIPInfo.isBlueYearVip, LocalQQHall.Instance.BlueVIPInfo.blueVipLevel);
		} else if (Defines.Publisher == EPublisher.Google_APPLE) {
			RequestLogin_GoogleApple();
		} else if (Defines.Publisher == EPublisher.Amazon) {
			RequestLogin_Amazon();
		}
	}
	
	void RequestLogin_Quick(EChannel channel, string pid, string token)
	{
		string productCode = string.Empty;
		productCode = "YOUR_QUICKSDK_PRODUCT_CODE";
		
		RequestLogin(channel, pid, token, productCode, string.Empty, false, false, false, 0);
	}
	
	void RequestLogin_QQHall (string openID, string qqPID, bool isBlueVIP, bool isBlueSuperVIP, bool isBlueYearVIP, short blueVipLevel)
	{
		RequestLogin (EChannel.QQHALL, openID, string.Empty, string.Empty, qqPID, isBlueVIP, isBlueSuperVIP, isBlueYearVIP, blueVipLevel);
	}

	void RequestLogin_GoogleApple()
	{
		string userName = string.Empty;
		EChannel channel = EChannel.GooglePlay;
		userName = Social.localUser.id;
		channel = EChannel.GooglePlay;

		RequestLogin(channel, userName, string.Empty, string.Empty, string.Empty, false, false, false, 0);
	}
	
	void RequestLogin_Amazon()
	{
		string userName = string.Empty;
		EChannel channel = EChannel.Amazon;
		RequestLogin(channel, userName, string.Empty, string.Empty, string.Empty, false, false, false, 0);
	}
	
	void RequestLogin_Default(string pid)
	{
		RequestLogin(EChannel.Unknown, pid, string.Empty, string.Empty, string.Empty, false, false, false, 0);
	}
	
	void RequestLogin(EChannel channel, string userName, string token, string productCode, string qqPID, bool isBlueVIP, bool isBlueSuperVIP, bool isBlueYearVIP, short blueVipLevel)
	{
		ChangeStatus(Status.Verifying);
		
		ShowCreateRole(false);

		NetPacket packet = NetPacket.Create(UserMessage.AccountLogin);
		packet.Push((int)channel);
		packet.Push(userName, Encoding.Unicode);
		packet.Push(token, Encoding.ASCII);
		packet.Push(productCode, Encoding.ASCII);
		packet.Push(qqPID, Encoding.Unicode);
		packet.Push(isBlueVIP);
		packet.Push(isBlueSuperVIP);
		packet.Push(isBlueYearVIP);
		packet.Push(blueVipLevel);
		Servers.Login.Send(packet);
		
		Debug.Log(string.Format("RequestLogin()."));
	}

	void RequestAccountInfo()
	{
		Debug.Log(string.Format("RequestAccountInfo()."));
		
		NetPacket packet = NetPacket.Create(UserMessage.AccountLoad);
		packet.Push(LocalAccount.Data.mAccountID);
		
		Servers.Forward.Send(packet);
	}

	void ChangeStatus(Status status)
	{
		mLoginStatus = status;
		mStatusTime = RealTime.time;
	}
}
