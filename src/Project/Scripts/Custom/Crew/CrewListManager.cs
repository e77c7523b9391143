/*
 * Tracks which battle slot is selected and draws the team slots. Awake picks the first filled slot
 * in mBattleCrews, OnSelectCrew moves the selection to the slot holding a given crew, and Show
 * pushes every slot into memberList.
 */
using Instance;
using UnityEngine;

public class CrewListManager : MonoBehaviour
{
	public CrewTeamMember[] memberList;

	/// <summary>
	/// -1 means no slot is selected; Awake leaves it at -1 when every slot is empty.
	/// </summary>
	public int InTeamSelectedIndex = -1;

	private void Awake()
	{
		this.InTeamSelectedIndex = -1;
		for (int i = 0; i < LocalAccount.Data.mBattleCrews.Length; i++)
		{
			if (LocalAccount.Data.mBattleCrews[i] != -1)
			{
				this.InTeamSelectedIndex = i;
				break;
			}
		}
	}

	private void Start()
	{
	}

	public void OnSelectCrew(Instance.Crew crew)
	{
		if (crew != null)
		{
			// The matching slot is drawn at full scale and every other slot at 0.95; if no slot
			// holds the crew, the index stays unchanged and all slots shrink.
			for (int i = 0; i < this.memberList.Length; i++)
			{
				if (this.memberList[i].selfData != null && this.memberList[i].selfData.mID == crew.mID)
				{
					this.InTeamSelectedIndex = i;
					this.memberList[i].widgetRoot.transform.localScale = Vector3.one;
				}
				else
				{
					this.memberList[i].widgetRoot.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
				}
			}
		}
	}

	private void UpdateCrew()
	{
		// memberList is indexed by battle slot, so it needs at least as many entries as
		// mBattleCrews.
		for (int i = 0; i < LocalAccount.Data.mBattleCrews.Length; i++)
		{
			if (this.InTeamSelectedIndex == -1)
			{
				this.memberList[i].SetCrew(LocalAccount.Data.mBattleCrews[i], i, false);
			}
			else
			{
				this.memberList[i].SetCrew(LocalAccount.Data.mBattleCrews[i], i, this.InTeamSelectedIndex == i);
			}
		}
	}

	public void Show()
	{
		this.UpdateCrew();
		base.gameObject.SetActive(true);
	}
}
