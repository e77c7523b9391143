/*
 * Runs one step-by-step tutorial ("guide") at a time, from a current guide id and step index
 * looked up in GuideTable. The server's GuideUpdate message or SetCurrentGuide picks the guide and
 * rewinds to its first step. A caller asks CheckGuide with a module name, and if it returns true
 * calls BeginGuide to show the panel. MoveNextStep then advances through the queued steps until
 * the guide ends. A check that arrives while a mutex panel is showing is parked and retried after
 * the next advance.
 */
using UnityEngine;
using System.Collections.Generic;
using KQEnums;

public class LocalGuide : MonoBehaviour
{
	public short CurGuide
	{
		get { return mCurGuide; }
	}
	public short CurStep
	{
		get { return mCurStep; }
	}
    public static LocalGuide Instance
    {
        get { return mInstance; }
    }
    /// <summary>
    /// Static so other code can test for a running guide without the instance; only BeginGuide and
    /// EndGuide change it.
    /// </summary>
    public static bool DuringGuide
    {
        get { return mDuringGuide; }
        private set { mDuringGuide = value; }
    }

    // 祖师堂教程判断
	// 当前进度
	short mCurGuide = 201;
	/// <summary>
	/// Starts at 0 and gets the guide's first step index once a guide is set; -1 after EndGuide or
	/// when the last queued step has been dequeued.
	/// </summary>
	short mCurStep;
	//正在进行的步骤
	Queue<GuideTable.StepItem> mLeftSteps = new Queue<GuideTable.StepItem>();

    static LocalGuide mInstance;

	[SerializeField]
	bool mEnableGuide = false;
	GuidePanel mGuidePanel;
	[SerializeField]
	GameObject mGuidePanelTemplate;


	// 祖师堂教程判断
	const int InvalideStep = -1;
	/// <summary>
	/// Module names deferred while a mutex panel was open; each MoveNextStep call retries at most
	/// one of them.
	/// </summary>
	Queue<string> mWaitingGuide = new Queue<string>();
	static bool mDuringGuide = false;
	
	void Awake()
	{
		mInstance = this;
	}

	void Start()
	{
		Servers.Forward.Subscribe(UserMessage.GuideUpdate, OnGuideUpdate);
	}

	/// <summary>
	/// Server push: reads a 16-bit guide id and rewinds to that guide's first step; the
	/// subscription is made in Start, after Awake has set Instance.
	/// </summary>
	void OnGuideUpdate(System.IO.BinaryReader br)
	{
		mCurGuide = br.ReadInt16();
		mCurStep = GuideTable.GetGuideFirstStep(mCurGuide);
	}

	public void OnGuideUpdate(short curGuide)
	{
		mCurGuide = curGuide;
		mCurStep = GuideTable.GetGuideFirstStep(mCurGuide);
	}

	public void SetCurrentGuide(short guideID)
	{
		mCurGuide = guideID;
		mCurStep = GuideTable.GetGuideFirstStep(mCurGuide);
	}

	// 祖师堂教程判断接口
	public bool CheckGuide(string moduleName)
	{
		if (!mEnableGuide)
			return false;

		// Accounts above level 100 never get guides, whatever their progress.
		if (LocalAccount.Data.mLevel > 100)
			return false;

		if (!CheckGuideRequire())
			return false;

		// The current step belongs to another module; a mutex panel defers the request, otherwise
		// the guide restarts from its first step and is tested once more.
		if (!CheckStepRequire(moduleName))
		{
			if (null != mGuidePanel && mGuidePanel.Mutex)
			{
				mWaitingGuide.Enqueue(moduleName);
				return false;
			}

			DestroyGuidePanel();

			SetCurrentGuide(mCurGuide);

			if (!CheckStepRequire(moduleName))
				return false;
		}

		// The remaining-step queue is rebuilt only after a successful check, so MoveNextStep
		// always works from the state that CheckGuide accepted.
		SetupLeftSteps();

		return true;
	}
	bool CheckGuideRequire()
	{
		GuideTable.GuideItem item = GuideTable.Get(mCurGuide);
		if (item == null || item.mLevel > LocalAccount.Data.mLevel)
			return false;

		return true;
	}

	bool CheckStepRequire(string moduleName)
	{
		GuideTable.GuideItem item = GuideTable.Get(mCurGuide);
		GuideTable.StepItem stepItem = null;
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
			Debug.Log(string.Format("Guide check step false, require module {0} get module {1}, next step is {2}, {3}", 
				stepItem.mModuleName, moduleName, mCurGuide, stepItem.mIndex));
			return false;
		}
		
		return true;
	}
	void SetupLeftSteps()
	{
		// Steps are queued in table order, keeping every index at or above mCurStep, e.g. with
		// steps 1,2,3 and mCurStep 2 the queue holds 2 then 3.
		mLeftSteps.Clear();
		GuideTable.GuideItem item = GuideTable.Get(mCurGuide);
		if (null != item)
		{
			for (int i = 0; i < item.mSteps.Count; ++i)
			{
				if (item.mSteps[i].mIndex >= mCurStep)
					mLeftSteps.Enqueue(item.mSteps[i]);
			}
		}
	}

	// 开机
	public void BeginGuide()
	{
		if(null == mGuidePanel)
		{
			CreateGuidePanel();
		}
		
		mGuidePanel.UpdateGuide(mCurGuide, mCurStep);
		DuringGuide = true;
	}

	// 关机
	void EndGuide()
	{
        mLeftSteps.Clear();
        // Invalid step makes CheckStepRequire fail until SetCurrentGuide rewinds it.
        mCurStep = InvalideStep;

        DestroyGuidePanel();

        // Guide ids of 1000 or more raise the all-complete event when they end.
        if (1000 <= mCurGuide)
        {
            Events.Invoke(EventEnum.GuideCompleteAll);
        }

		DuringGuide = false;
	}
	
	// 快进
	public void MoveNextStep()
	{
		GuideTable.StepItem stepItem = null;
		if (mLeftSteps.Count > 0)
		{
			stepItem = mLeftSteps.Dequeue();
			if (mLeftSteps.Count > 0)
			{
				mCurStep = mLeftSteps.Peek().mIndex;
			}
			else
			{
				mCurStep = InvalideStep;
			}
		}
		// Also true when the queue was already empty, so an extra call still ends the guide.
		if (mLeftSteps.Count <= 0)
		{
			EndGuide();

            // A final step flagged mRunNext restarts the same guide id at its first step and shows
            // it only if that step's module matches the step just finished.
            if (null != stepItem && stepItem.mRunNext)
			{
                SetCurrentGuide(mCurGuide);

                bool nextStepOk = CheckStepRequire(stepItem.mModuleName);
                if (nextStepOk)
                {
                    SetupLeftSteps();
                    BeginGuide();
                }
			}
        }

		if (mWaitingGuide.Count > 0)
		{
			string moduleName = mWaitingGuide.Dequeue();
			if (CheckGuide(moduleName))
			{
				BeginGuide();
			}
		}
	}



	void CreateGuidePanel()
	{
		mGuidePanel = Instantiate(mGuidePanelTemplate).GetComponent<GuidePanel>();
		// Parents the panel under the first UIRoot without a TemporaryUI component, or under the
		// first root if all are temporary; with no roots it stays unparented.
		if (UIRoot.list.Count > 0)
		{
			UIRoot targetRoot = UIRoot.list[0];
			foreach (var uiRoot in UIRoot.list)
			{
				if (uiRoot.GetComponent<TemporaryUI>())
					continue;

				targetRoot = uiRoot;
				break;
			}
			mGuidePanel.transform.SetParent(targetRoot.transform, false);
		}
	}

	void DestroyGuidePanel()
	{
		if (null != mGuidePanel)
		{
			DestroyImmediate(mGuidePanel.gameObject);
			mGuidePanel = null;
		}
	}

    public bool Complete()
    {
        // Reads the account's tutorial stage rather than mCurGuide, so it can differ from the
        // local guide state.
        return (short)LocalAccount.Data.mTutorialStage >= 1000;
    }
}
