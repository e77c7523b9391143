/*
 * Shows a pop-up of actions on one company member. Show stores the member and toggles the promote
 * and demote buttons by mPosition. Each action sends one request with the stored member's mPlayer,
 * then calls Hide, which clears mMember. Actions therefore need Show first.
 */
using UnityEngine;

public class CompanyManager : MonoBehaviour
{
	[SerializeField]
	private UIButton2 btnKick;
	[SerializeField]
	private UIButton2 btnMiniHeader;
	[SerializeField]
	private UIButton2 btnCommon;
	[SerializeField]
	private UIButton2 btnHeader;
	private DataStructure.CompanyMember mMember;

	public void Show(DataStructure.CompanyMember member)
	{
		if (member == null)
		{
			return;
		}
		mMember = member;

		// Position 1 shows only the button that sets position 3, and position 3 only the one that
		// sets 1. Any other position leaves both buttons as they were.
		if (member.mPosition == 1)
		{
			btnMiniHeader.gameObject.SetActive(false);
			btnCommon.gameObject.SetActive(true);
		}
		else if (member.mPosition == 3)
		{
			btnMiniHeader.gameObject.SetActive(true);
			btnCommon.gameObject.SetActive(false);
		}

		this.gameObject.SetActive(true);
	}

	public void Hide()
	{
		mMember = null;
		this.gameObject.SetActive(false);
	}

	public void OnBtnKickClick()
	{
		ServerUtils.CompanyMemberKick(mMember.mPlayer);
		Hide();
	}

	public void OnBtnMiniHeaderClick()
	{
		ServerUtils.CompanyMemberChangePosition(mMember.mPlayer, 1);
		Hide();
	}

	public void OnBtnCommonClick()
	{
		ServerUtils.CompanyMemberChangePosition(mMember.mPlayer, 3);
		Hide();
	}

	public void OnBtnHeaderClick()
	{
		// Handing over position 0 requires the member to be at least level 10.
		if (mMember.mLevel < 10)
		{
			Popup.Show(string.Format(Localization2.Get("company_resign_level"), 10));
			return;
		}

		// At least CompanyResignIntervalHour hours, counted in seconds, must have passed since the
		// company's mLastResign; for example, 24 hours is 86400.
		if (Timer.sysTime - LocalCompany.Instance.Brief.mLastResign < Defines.CompanyResignIntervalHour * 3600)
		{
			Popup.Show(string.Format(Localization2.Get("company_resign_limit"), Defines.CompanyResignIntervalHour));
			return;
		}

		ServerUtils.CompanyMemberChangePosition(mMember.mPlayer, 0);
		Hide();
	}
}
