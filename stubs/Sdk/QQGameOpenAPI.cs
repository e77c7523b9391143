// Stand-in for the QQ game hall Open API: answers the profile of the OpenID/OpenKey it was given, through the game's Events.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class QQGameOpenAPI : MonoBehaviour
{
	public class Result
	{
		public string Error;
		public string Text;
	}

	// Stand-in only: the Blue VIP level the hall reports (0 = none).
	public static int blueVipLevel;

	string mOpenID, mOpenKey, mPID;

	public void SetOpenID(string openID) { mOpenID = openID; }
	public void SetOpenKey(string openKey) { mOpenKey = openKey; }
	public void SetPID(string pid) { mPID = pid; }

	public void RequestProfile()
	{
		Result r = Answer(() => string.Format(
			"{{\"ret\":0,\"msg\":\"\",\"openid\":{0},\"pf\":{1},\"nickname\":{0},\"is_blue_vip\":{2},\"is_blue_year_vip\":false,\"is_super_blue_vip\":false,\"blue_vip_level\":{3}}}",
			Quote(mOpenID), Quote(mPID ?? string.Empty), blueVipLevel > 0 ? "true" : "false", Math.Max(blueVipLevel, 0)));
		StartCoroutine(Deliver("OnQQProfileCallBack", r));
	}

	public void RequestBlueVipInfo()
	{
		Result r = Answer(() => string.Format(
			"{{\"ret\":0,\"msg\":\"\",\"is_blue_vip\":{0},\"is_blue_year_vip\":false,\"is_super_blue_vip\":false,\"blue_vip_level\":{1}}}",
			blueVipLevel > 0 ? "true" : "false", Math.Max(blueVipLevel, 0)));
		StartCoroutine(Deliver("OnBlueVipUpdate", r));
	}

	Result Answer(Func<string> profile)
	{
		if (string.IsNullOrEmpty(mOpenID) || string.IsNullOrEmpty(mOpenKey))
			return new Result { Error = string.Empty, Text = "{\"ret\":1002,\"msg\":\"openid or openkey is empty\"}" };
		return new Result { Error = string.Empty, Text = profile() };
	}

	static string Quote(string s) { return System.Text.Json.JsonSerializer.Serialize(s); }

	// The game listens with Events.Subscribe<QQGameOpenAPI.Result>(EventEnum.<name>, ...).
	static IEnumerator Deliver(string eventName, Result r)
	{
		yield return null;
		Type events = null, eventEnum = null;
		foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
		{
			if (events == null) events = a.GetType("Events");
			if (eventEnum == null) eventEnum = a.GetType("EventEnum");
		}
		if (events == null || eventEnum == null) yield break;
		MethodInfo invoke = events.GetMethods(BindingFlags.Public | BindingFlags.Static)
			.First(m => m.Name == "Invoke" && m.IsGenericMethodDefinition && m.GetGenericArguments().Length == 1);
		invoke.MakeGenericMethod(typeof(Result)).Invoke(null, new object[] { Enum.Parse(eventEnum, eventName), r });
	}
}
