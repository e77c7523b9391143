/*
 * Handles login and profile data for the QQ game hall, and keeps blue diamond VIP and reward info
 * on a single instance reached through Instance. RequestQQProfile reads the id, key and optional
 * PID from launch arguments, logs in and asks for the profile. The profile answer comes back
 * through the OnQQProfileCallBack event to HandleQQProfile. That handler parses the JSON into
 * BlueVipInfo, raises OnLoginSuccess and asks for blue VIP info. On failure it retries through
 * RetryRequestQQProfile or shows a popup. The Set methods only store what other code hands them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using DataStructure;
using MiniJson;

public class LocalQQHall : MonoBehaviour {
    #region STATIC 
    /// <summary>
    /// Assigned in Awake and set to null in OnDestroy, so Instance is null outside this component's
    /// lifetime.
    /// </summary>
    private static LocalQQHall mInstance;
    // 蓝钻贵族信息
    private BlueVipDetail mBlueVIPDetail;
    // 蓝钻贵族相关VIP信息
    private BlueVipInfo mBlueVIPInfo;
    //QQ大厅信息登录验证次数
    private int mRetryTimes;
	// 最大登录验证次数
    private readonly int MaxRetryTimes = 1;
    //用户名
    private string mUserName = string.Empty;
    public static LocalQQHall Instance
    {
        get { return mInstance; }
    }
    /// <summary>
    /// 蓝钻用户详细信息
    /// </summary>
    public BlueVipDetail BlueVIPDetail
    {
        set
        {
            SetBlueVIPDetail(value);
        }
        get
        {
            return mBlueVIPDetail;
        }
    }

    /// <summary>
    /// 相关信息
    /// </summary>
    public BlueVipInfo BlueVIPInfo
    {
        get
        {
            return mBlueVIPInfo;
        }
        set
        {
            SetBlueVipInfo(value);
        }
    }
    /// <summary>
    /// 用户名
    /// </summary>
    public string UserName
    {
        get
        {
            return mUserName;
        }
    }

    public string OpenKey
    {
        get;private set;
    }

    public string OpenID
    {
        get;private set;
    }

    public string QQPID
    {
        get;private set;
    }

    public BlueVipReward BlueVipRewardInfo
    {
        get;private set;
    }
    
    public QQHallReward QQHallRewardInfo
    {
        get;private set;
    }
    #endregion


    void Awake()
    {
        mInstance = this;
        Events.Subscribe<QQGameOpenAPI.Result>(EventEnum.OnQQProfileCallBack, HandleQQProfile);
    }

    void OnDestroy()
    {
        mInstance = null;
    }

    #region 请求
	// 登录QQ相关
    public void RequestQQProfile()
    {
        // If either the ID or the Key argument is empty, nothing is requested and no callback
        // follows. The key is never logged, only whether it is empty.
        OpenID = Environment.Instance.GetArgument("ID");
        Debug.Log("ID: " + OpenID);
        if (string.IsNullOrEmpty(OpenID))
        {
            return;
        }
        OpenKey = Environment.Instance.GetArgument("Key");
        Debug.Log("Key: " + (string.IsNullOrEmpty(OpenKey) ? "<empty>" : "***"));
        if (string.IsNullOrEmpty(OpenKey))
        {
            return;
        }

        QQ.Instance.Login(OpenID, OpenKey);
        QQPID = Environment.Instance.GetArgument("PID");
        // PID is optional and is passed to the API only when present, before the profile is
        // requested.
        if (!string.IsNullOrEmpty(QQPID))
        {
            QQ.Instance.GetAPI().SetPID(QQPID);
        }
        QQ.Instance.GetAPI().RequestProfile();
    }

    private void HandleQQProfile(QQGameOpenAPI.Result result)
    {
        // This flag is set whenever a profile answer arrives, success or not.
        Environment.Instance.bGetQQInfoSuccessed = true;
        bool requestSuccess = false;
        if (string.IsNullOrEmpty(result.Error))
        {
            Dictionary<string, object> dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
            if (dict != null && dict.ContainsKey("ret"))
            {
                string retValue = dict["ret"].ToString();
                // Success is a ret value equal to "0", compared without regard to case. Any other
                // ret value is logged with its msg field, if there is one, and counts as a
                // failure.
                if (0 == string.Compare(retValue, "0", true))
                {
                    String zoneID = Environment.Instance.GetArgument("serverId");
                    if (string.IsNullOrEmpty(zoneID))
                    {
                        zoneID = "1";
                    }
                    String channelID = "1";
                    BlueVipInfo blueVipInfo = new BlueVipInfo();
                    //用户是否为蓝钻贵族
                    blueVipInfo.isBlueVip = (0 == string.Compare(dict["is_blue_vip"].ToString(), "false", true)) ? false : true;
                    //是否是蓝钻年费贵族
                    blueVipInfo.isBlueYearVip = (0 == string.Compare(dict["is_blue_year_vip"].ToString(), "false", true)) ? false : true; 
                    //是否为超级蓝钻
                    blueVipInfo.isBlueSuperVip = (0 == string.Compare(dict["is_super_blue_vip"].ToString(), "false", true)) ? false : true;
                    //蓝钻贵族等级
                    blueVipInfo.blueVipLevel = Int16.Parse(dict["blue_vip_level"].ToString());

                    SetBlueVipInfo(blueVipInfo);
                    requestSuccess = true;
                    Events.Invoke(EventEnum.OnLoginSuccess);

                    // Blue VIP details are requested only after a successful profile, and only
                    // while QQ reports that the player is logged in.
                    if (QQ.Instance.IsLoggedIn())
                    {
                        QQ.Instance.GetAPI().RequestBlueVipInfo();
                    }
                }
                else
                {
                    string msg = string.Empty;
                    if (dict.ContainsKey("msg"))
                    {
                        msg = dict["msg"].ToString();
                    }
                    Debug.Log(string.Format("Request QQ profile ret error({0} times), ret: {1}, msg: {2}.", mRetryTimes, retValue, msg));
                }
            }
        }

        // Error text, JSON that fails to parse, a missing ret and a nonzero ret all end up here.
        if (!requestSuccess)
        {
            Debug.Log(string.Format("Request QQ profile failed({0} times).", mRetryTimes));
            if (RetryRequestQQProfile() == false)
            {
                Popup.Show("Failed to Request QQ Profile");
            }
        }
    }

	// 尝试多次请求登录信息
    protected bool RetryRequestQQProfile()
    {
        // The counter rises before the check. With MaxRetryTimes at 1, the first call takes
        // mRetryTimes from 0 to 1, the check 1 < 1 fails, and the method returns false, so the
        // caller shows the popup.
        mRetryTimes++;
        if (mRetryTimes < MaxRetryTimes)
        {
            QQ.Instance.GetAPI().RequestProfile();
            return true;
        }
        return false;
    }
    #endregion

    #region 蓝钻
    // 设置蓝钻数据
    public void SetBlueVIPDetail(BlueVipDetail detail)
    {
        mBlueVIPDetail = detail;
    }

    public void SetBlueVipInfo(BlueVipInfo info)
    {
        mBlueVIPInfo = info;
    }

    public void SetBlueVipRewardInfo(BlueVipReward info)
    {
        BlueVipRewardInfo = info;
    }

    public void SetQQHallRewardInfo(QQHallReward info)
    {
        QQHallRewardInfo = info;
    }
    #endregion
}
