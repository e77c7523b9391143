/*
 * Shows one-time handbook tutorials, one at a time, and keeps a per-account "read" mark for each
 * handbook in PlayerPrefs. TouchoffHandbook selects a handbook unless it is already read; if one
 * is already current, the request waits in a queue. As with the guide flow, CheckBook tests the
 * current step against a module name, BeginHandbook shows the panel and MoveNextStep advances.
 * When the last step passes, EndHandbook marks the handbook read and drains queued triggers until
 * one becomes current. Start clears the current handbook and builds the list of unread entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using KQEnums;
using CSVTable;

public class LocalHandbook : MonoBehaviour
{
    public enum EHandBookType
    {
        handbook_repo           = 1001,
        handbook_techtree       = 1002,
        handbook_staff          = 1003,
        handbook_ladder         = 1004,
    }

    /// <summary>
    /// Marks "no current handbook" and "no current step"; NotComplete is the PlayerPrefs value for
    /// an unread handbook.
    /// </summary>
    const int Invalide = -1;
    const int NotComplete = -1;

	public short CurHandbook
	{
		get { return mCurHandbook; }
	}
	public short CurStep
	{
		get { return mCurStep; }
	}
    public static LocalHandbook Instance
    {
        get { return mInstance; }
    }
    public static bool DuringHandbook
    {
        get { return mDuringHandbook; }
        private set { mDuringHandbook = value; }
    }

	// 当前进度
	short mCurHandbook;
	short mCurStep;
	//正在进行的步骤
	Queue<HandbookTable.StepItem> mLeftSteps = new Queue<HandbookTable.StepItem>();

    static LocalHandbook mInstance;

	[SerializeField]
	bool mEnableHandbook = false;
	HandbookPanel mHandbookPanel;
	[SerializeField]
	GameObject mHandbookPanelTemplate;


	// 手册判断
	Queue<string> mWaitingHandbook = new Queue<string>();
	static bool mDuringHandbook = false;
	
	void Awake()
	{
		mInstance = this;
	}

	void Start()
	{
        // No handbook is current until TouchoffHandbook or SetCurrentHandbook selects one.
        mCurHandbook = Invalide;
        BuildTodoList();
	}

    List<HandbookTable.HandbookItem> mNotComplete = new List<HandbookTable.HandbookItem>();
    void BuildTodoList()
    {
        var all = new List<HandbookTable.HandbookItem>(HandbookTable.GetAll());
        mNotComplete.Clear();
        // An entry counts as unread when its key is missing or still holds NotComplete; any other
        // stored value means read.
        mNotComplete.AddRange(
            all.FindAll(x => (NotComplete == PlayerPrefs.GetInt(GetHandbookKey(x.mID), NotComplete))));
    }

    public void MarkAsComplete(short handbookId)
    {
        // Entries already dropped from the unread list are still marked through a table lookup;
        // ids missing from the table are ignored.
        HandbookTable.HandbookItem info = mNotComplete.Find(x => x.mID == handbookId);
        if (null != info)
        {
            PlayerPrefs.SetInt(GetHandbookKey(handbookId), 1);
            mNotComplete.Remove(info);
        }
        else
        {
            info = HandbookTable.Get(handbookId);
            if (null != info)
            {
                PlayerPrefs.SetInt(GetHandbookKey(handbookId), 1);
            }
        }

        // Clearing the current id lets EndHandbook and TouchoffHandbook pick up the next queued
        // trigger.
        if (handbookId == mCurHandbook)
        {
            mCurHandbook = Invalide;
        }
    }

    /// <summary>
    /// HandbookTable.idx 和 Rank.idx 键不一致，导致BUG
    /// 本地存的 Handbook 是按后者记录的
    /// 这里使用 lookup 方式处理一下
    /// </summary>
    /// <param name="handbookId"></param>
    /// <returns></returns>
    string GetHandbookKey(short handbookId)
    {
        var info = HandbookTable.Get(handbookId);
        // The key combines the account id with the table entry's mKey, not its id, so read marks
        // are separate per account; an id missing from the table fails here, which is why
        // IsComplete checks the table first.
        return string.Format("{0}_{1}", LocalAccount.Data.mAccountID, info.mKey);
    }

    public void TouchoffHandbook(EHandBookType handbookType)
    {
        if (IsComplete((short)handbookType))
            return;

        // Another handbook is in progress, so this one waits; EndHandbook replays it later.
        if (Invalide != mCurHandbook)
        {
            Enqueue(handbookType);
            return;
        }

        SetCurrentHandbook(handbookType);
    }

    /// <summary>
    /// 设置当前要进行的手册，如果存在执行中的会产生移除
    /// </summary>
    /// <param name="bookID"></param>
    /// <returns>true/false</returns>
    public bool SetCurrentHandbook(short bookID)
    {
        var info = HandbookTable.Get(bookID);
        if (null == info)
        {
            Debug.Log("Handbook not found, id " + bookID);
            return false;
        }

        // Replaces any current handbook without touching mLeftSteps or the panel.
        mCurHandbook = bookID;
        mCurStep = HandbookTable.GetFirstStep(mCurHandbook);
        return true;
    }
    public bool SetCurrentHandbook(EHandBookType handbookType)
    {
        return SetCurrentHandbook((short)handbookType);
    }

    void Enqueue(EHandBookType handbookType)
    {
        mTriggered.Enqueue(handbookType);
    }

    EHandBookType Dequeue()
    {
        return mTriggered.Dequeue();
    }

    /// <summary>
    /// Triggers held while a handbook was current, replayed in arrival order.
    /// </summary>
    Queue<EHandBookType> mTriggered = new Queue<EHandBookType>();

    /// <summary>
    /// 指定手册阅读状态
    /// </summary>
    /// <param name="handbookId">查阅的手册ID</param>
    /// <returns>true/false</returns>
    public bool IsComplete(short handbookId)
    {
        var info = HandbookTable.Get(handbookId);
        // Ids not in the table count as complete, so TouchoffHandbook ignores them.
        if (null == info)
            return true;

        int cur = PlayerPrefs.GetInt(GetHandbookKey(handbookId), NotComplete);
        return !(NotComplete == cur);
    }
	
    // 开局
    // 关局 handbook点击后认为完成，记入本地，不再 check
    public bool CheckBook(string moduleName)
    {
        if (!mEnableHandbook)
            return false;

        if (LocalAccount.Data.mLevel > 100)
            return false;

        if (!CheckBookRequire())
            return false;

        // Same recovery as the guide check: defer under a mutex panel, otherwise reset to the
        // first step and retest.
        if (!CheckStepRequire(moduleName))
        {
            if (null != mHandbookPanel && mHandbookPanel.Mutex)
            {
                mWaitingHandbook.Enqueue(moduleName);
                return false;
            }

            DestroyHandbookPanel();

            SetCurrentHandbook(mCurHandbook);

            if (!CheckStepRequire(moduleName))
                return false;
        }

        SetupLeftSteps();

        return true;
    }

    #region CheckBook

    bool CheckBookRequire()
    {
        // No level gate here, unlike guides; only the table entry must exist.
        HandbookTable.HandbookItem item = HandbookTable.Get(mCurHandbook);
        if (item == null)
            return false;

        return true;
    }

    bool CheckStepRequire(string moduleName)
    {
        HandbookTable.HandbookItem item = HandbookTable.Get(mCurHandbook);
        HandbookTable.StepItem stepItem = null;
        if (null != item)
        {
            for (int i = 0; i < item.mSteps.Count; ++i)
            {
                if (item.mSteps[i].mIndex == mCurStep)
                {
                    stepItem = item.mSteps[i];
                    break;
                }
            }
        }

        if (stepItem == null)
            return false;

        if (moduleName != stepItem.mModuleName)
        {
            Debug.Log(string.Format("Handbook check step false, require module {0} get module {1}, next step is {2}, {3}",
                stepItem.mModuleName, moduleName, mCurHandbook, stepItem.mIndex));
            return false;
        }

        return true;
    }
    void SetupLeftSteps()
    {
        mLeftSteps.Clear();
        HandbookTable.HandbookItem item = HandbookTable.Get(mCurHandbook);
        if (null != item)
        {
            for (int i = 0; i < item.mSteps.Count; ++i)
            {
                // Queues steps in table order whose index is at or above the current step.
                if (item.mSteps[i].mIndex >= mCurStep)
                    mLeftSteps.Enqueue(item.mSteps[i]);
            }
        }
    }

    #endregion

    // 开机
    public void BeginHandbook()
	{
		if(null == mHandbookPanel)
		{
			CreateHandbookPanel();
		}
		// Shows the handbook id and step held at this moment.
		mHandbookPanel.UpdateHandbook(mCurHandbook, mCurStep);
		DuringHandbook = true;
	}

	// 关机
	void EndHandbook()
	{
        // aftger end, mark log to local
        Instance.MarkAsComplete(mCurHandbook);

        mLeftSteps.Clear();

        // MarkAsComplete above always sets mCurHandbook to -1, so this search finds the lowest
        // table id and only the step is reset.
        var all = new List<HandbookTable.HandbookItem>(HandbookTable.GetAll());
        all.Sort((a, b) =>
        {
            return a.mID.CompareTo(b.mID);
        });

        HandbookTable.HandbookItem target = null;
        
        if (all.Count > 0)
        {
            for (int i = 0; i < all.Count; ++i)
            {
                if (all[i].mID > mCurHandbook)
                {
                    target = all[i];
                    break;
                }
            }
        }

        if (null != target)
        {
            mCurStep = Invalide;
        }
        else
        {
            mCurHandbook = Invalide;
            mCurStep = Invalide;
        }

        DestroyHandbookPanel();

        DuringHandbook = false;

        // Replays queued triggers until one becomes current, e.g. queue [1003,1004] with 1003
        // already read: 1003 is skipped, 1004 becomes current and the loop stops.
        while (Invalide == mCurHandbook && mTriggered.Count > 0)
            TouchoffHandbook(Dequeue());
	}
	
	// 快进
	public void MoveNextStep()
	{
        // The dequeued step is discarded; unlike guides, handbook steps have no run-next chaining.
        if (mLeftSteps.Count > 0)
        {
            mLeftSteps.Dequeue();
            if (mLeftSteps.Count > 0)
            {
                mCurStep = mLeftSteps.Peek().mIndex;
            }
            else
            {
                mCurStep = Invalide;
            }
        }
        if (mLeftSteps.Count <= 0)
        {
            EndHandbook();
        }

		// Retries one deferred module check per advance; it runs after EndHandbook, so it can
		// start a handbook that a replayed trigger just selected.
		if (mWaitingHandbook.Count > 0)
		{
			string moduleName = mWaitingHandbook.Dequeue();
			if (CheckBook(moduleName))
			{
				BeginHandbook();
			}
		}
	}


	void CreateHandbookPanel()
	{
		mHandbookPanel = Instantiate(mHandbookPanelTemplate).GetComponent<HandbookPanel>();
		if (UIRoot.list.Count > 0)
		{
			// First UIRoot without a TemporaryUI component, falling back to list[0].
			UIRoot targetRoot = UIRoot.list[0];
			foreach (var uiRoot in UIRoot.list)
			{
				if (uiRoot.GetComponent<TemporaryUI>())
					continue;

				targetRoot = uiRoot;
				break;
			}
			mHandbookPanel.transform.SetParent(targetRoot.transform, false);
		}
	}

	void DestroyHandbookPanel()
	{
		if (null != mHandbookPanel)
		{
			// DestroyImmediate removes the object within this call, so a panel created afterwards
			// in the same frame never sits beside the old one.
			DestroyImmediate(mHandbookPanel.gameObject);
			mHandbookPanel = null;
		}
	}

    [ContextMenu("clearAll")]
    public void ClearAll()
    {
        var all = new List<HandbookTable.HandbookItem>(HandbookTable.GetAll());
        for (int i = 0; i < all.Count; ++i)
        {
            // Resets every stored mark to unread; mNotComplete is not rebuilt here.
            PlayerPrefs.SetInt(GetHandbookKey(all[i].mID), NotComplete);
        }
    }
}
