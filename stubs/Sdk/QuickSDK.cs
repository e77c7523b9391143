// Stand-in for the QuickSDK channel SDK (quicksdk): a local user signs in (or out, or as another from the SDK's menu), payments answer unpaid, callbacks reach the listener next frame.
using System;
using System.Collections;
using UnityEngine;

namespace quicksdk
{
	public class UserInfo
	{
		public string uid;
		public string userName;
		public string token;
	}

	public class GameRoleInfo
	{
		public string gameRoleName, gameRoleID, roleCreateTime, gameRoleBalance, vipLevel, serverID, serverName, partyName, gameRoleLevel;
	}

	public class OrderInfo
	{
		public string goodsID, goodsName, goodsDesc, quantifier, cpOrderID, callbackUrl, extrasParams;
		public double price, amount;
		public int count;
	}

	public class PayResult
	{
		public string cpOrderID, orderID, extraParam;
	}

	// The game's listener; the SDK calls it as it would through UnitySendMessage.
	public abstract class QuickSDKListener : MonoBehaviour
	{
		public abstract void onInitSuccess();
		public abstract void onLoginSuccess(UserInfo userInfo);
		public abstract void onSwitchAccountSuccess(UserInfo userInfo);
		public abstract void onLogoutSuccess();
		public abstract void onPaySuccess(PayResult payResult);
		public abstract void onPayFailed(PayResult payResult);
		public abstract void onExitSuccess();
	}

	public class QuickSDK
	{
		static readonly QuickSDK sInstance = new QuickSDK();

		// Stand-in only: set by a test to have pay() succeed; no game code sets it.
		public static bool paymentApproved;

		QuickSDKListener mListener;
		UserInfo mUser;

		public GameRoleInfo roleInfo { get; private set; }

		public static QuickSDK getInstance() { return sInstance; }

		public void setListener(QuickSDKListener listener)
		{
			mListener = listener;
			Post(l => l.onInitSuccess());
		}

		public int channelType() { return 0; }

		public string channelVersion() { return typeof(QuickSDK).Assembly.GetName().Version.ToString(3); }

		public string userId() { return mUser != null ? mUser.uid : string.Empty; }

		public void login()
		{
			UserInfo u = SignIn(Environment.UserName);
			Post(l => l.onLoginSuccess(u));
		}

		// The SDK's own menu (its floating toolbar), pressed by a user of the host: log out, or switch to another account.
		public static void MenuLogout() { sInstance.mUser = null; sInstance.Post(l => l.onLogoutSuccess()); }

		public static void MenuSwitchAccount(string userName)
		{
			UserInfo u = sInstance.SignIn(userName);
			sInstance.Post(l => l.onSwitchAccountSuccess(u));
		}

		UserInfo SignIn(string user)
		{
			return mUser = new UserInfo
			{
				uid = user + "@" + Environment.MachineName,
				userName = user,
				token = Guid.NewGuid().ToString("N"),
			};
		}

		public void updateRoleInfoWith(GameRoleInfo info, bool isCreate) { roleInfo = info; }

		public void pay(OrderInfo order, GameRoleInfo role)
		{
			if (role != null) roleInfo = role;
			PayResult r = new PayResult { cpOrderID = order.cpOrderID, extraParam = order.extrasParams, orderID = string.Empty };
			if (paymentApproved && mUser != null)
			{
				r.orderID = Guid.NewGuid().ToString("N");
				Post(l => l.onPaySuccess(r));
			}
			else
			{
				Post(l => l.onPayFailed(r));
			}
		}

		public bool isChannelHasExitDialog() { return false; }

		public void exit() { Post(l => l.onExitSuccess()); }

		public void exitGame() { Application.Quit(); }

		void Post(Action<QuickSDKListener> call)
		{
			if (mListener != null) mListener.StartCoroutine(Deliver(mListener, call));
		}

		static IEnumerator Deliver(QuickSDKListener listener, Action<QuickSDKListener> call)
		{
			yield return null;
			if (listener != null) call(listener);
		}
	}
}
