/*
 * Shows how far the player is toward the next daily-victory reward, lights the button once that
 * step is reached, and asks the server to redeem it on click. Start draws it once and subscribes
 * to the receive-update event, whose handler shows a one-chest reward and redraws.
 */
using UnityEngine;

public class LobbyDailyVictories : MonoBehaviour {
	public UILabel porgress;
	public Transform hint;
	public Animator animator;
	
	// Use this for initialization
	void Start () {
		RefreshVictories();
		Events.Subscribe(EventEnum.DailyVictoriesReceiveUpdate, OnDailyVictoriesReceiveUpdate);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void RefreshVictories () {
		int victories = LocalAccount.Data.mDailyVictories;	//	今天总的胜利场次
		int times = LocalAccount.Data.mDailyVictoriesReveiveTimes;	//	当前已领取次数
		
		// Counters saved on an earlier day count as zero.
		if (!GameUtility.IsSameDay(Timer.sysTime, LocalAccount.Data.mLastGameTime)) {
			victories = 0;
			times = 0;
		}
		
		int all = 0;
		int last = 0;
		// Walks the reward table once per claimed step plus the current one, and indices past the
		// table reuse its last entry. For a table of 3, 5 with times 1: last is 3, all is 8 and
		// need2 is 5, so 6 victories show as 3/5.
		for (int i = 0; i < times + 1; i++) {
			int need;
			if (i < Defines.DailyVictoriesReward.Length) {
				need = Defines.DailyVictoriesReward[i];
			}
			else {
				need = Defines.DailyVictoriesReward[Defines.DailyVictoriesReward.Length - 1];
			}

			last = all;
			all += need;
		}
		int need2 = all - last;
		int display = Mathf.Clamp(victories - last, 0, need2);
		
		porgress.text = string.Format(Localization2.GetBold("lobby_daily_victories"), display, need2);
		// The hint's active state is also the "redeemable" flag that OnButtonClick checks.
		hint.gameObject.SetActive(need2 == display);
		animator.enabled = (need2 == display);
	}
	
	public void OnButtonClick() {
		if (hint.gameObject.activeSelf) {
			ServerUtils.DailyVictoriesRewardRedeem();
		}
		else {
			Popup.Show(Localization2.Get("lobby_daily_victories_not_enough"));
		}
	}
	
	void OnDailyVictoriesReceiveUpdate() {
		
		DataStructure.Reward r = new DataStructure.Reward();
		r.mType = RewardType.Chest;
		r.mShortParam = 1;
		r.mLongParam = 1;
		
		ShowRewards.Show(r);
		
		RefreshVictories();
	}
}
