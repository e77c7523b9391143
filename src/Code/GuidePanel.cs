/*
 * Runs tutorial steps one at a time as an overlay. UpdateGuide looks up a step in GuideTable,
 * waits its delay, invokes its enter event by name and types out its dialogue. OnSpeakFinish then
 * copies the named scene controls onto mControlRoot above the mask. Clone clicks, the
 * dialogue-only trigger and the event handlers end the step through MoveNextStep, which destroys
 * mControls, clears mMutex and advances LocalGuide, chaining into the next step when the finished
 * one has a sibling. GuidePositionUpdater keeps clones and the hand pinned to what they mirror,
 * and GuideTankSlot is a selectable picker slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GuidePanel : MonoBehaviour
{
    [SerializeField]
    Transform mControlRoot;
    [SerializeField]
    Transform mBlocker;
    [SerializeField]
    UISprite mMask;
    [SerializeField]
    UILabel mWords;
    [SerializeField]
    TypewriterEffect mTypeWriteEffect;

    /// <summary>
    /// Clear destroys everything in this list when a step ends, so only objects owned by the
    /// current step belong here; the 202 enter events add their roots to it as well.
    /// </summary>
    List<GameObject> mControls = new List<GameObject>();
    /// <summary>
    /// Maps a clone to its source and to the method name to Invoke on click; only clones whose
    /// table entry has a function name get an entry.
    /// </summary>
    Dictionary<GameObject, CloneControlInfo> mControlFuncs = new Dictionary<GameObject, CloneControlInfo>();
    GuideTable.GuideItem mGuideData;
    GuideTable.StepItem mStepData;

    [SerializeField]
    Transform mSpeakFinishTrigger;
    [SerializeField]
    Transform mDialogueOnlyEndTrigger;
    [SerializeField]
    Transform mNextDlgTips;

    [SerializeField]
    Transform mDialogueRoot;

    [SerializeField]
    Transform mHandle;
    [SerializeField]
    Transform mHandleRoot;
    TweenVector3 mHandleTweener;

    /// <summary>
    /// Dialogue key meaning the step has no text; Speak returns false for it, and the controls then
    /// appear without the one-second wait.
    /// </summary>
    const string EMPTY_DIALOGUE = "guide_dlg_0";

    [SerializeField]
    Transform[] mExtraUIRoots;

    //202 - 3
    [Header("202_3")]
    [SerializeField]
    Transform ROOT_202_3;


    //202 - 4
    [Header("202_4")]
    [SerializeField]
    Transform ROOT_202_4;

    [SerializeField]
    Transform mWeaknessFront;
    [SerializeField]
    Transform mWeaknessSide;
    [SerializeField]
    Transform mWeaknessRear;

    //203 - 0
    [Header("203_0")]
    [SerializeField]
    Transform Root_203_0;

    //204 - 1
    [Header("204_1")]
    [SerializeField]
    Transform Root_204_1;

    [SerializeField]
    UIInput mUserName;

    //205 - 1
    [Header("205_1")]
    [SerializeField]
    Transform Root_205_1;

    /// <summary>
    /// Set when a step starts and cleared only by MoveNextStep; while it is set, UpdateGuide drops
    /// new requests.
    /// </summary>
    bool mMutex;
    public bool Mutex
    {
        get { return mMutex; }
    }

    short mCurGuide = 0;
    public short CurGuide
    {
        get { return mCurGuide; }
    }

    void Start()
    {
        // These handlers end steps that wait on outside results: a vehicle change in battle or in
        // the lobby, and the server's rename answer.
        Events.Subscribe(EventEnum.GuideVehicleChange, OnGuideVehicleChange);
        Events.Subscribe(EventEnum.GuideLobbyVehicleChange, OnGuideLobbyVehicleChange);
        Events.Subscribe<ushort>(EventEnum.Rename, OnRenameResult);

        // 开启引导时，若已在游戏中，立马停止打击
        if(Matchup.inGame)
        {
            // Released again in OnDestroy.
            GameFlow.BlockAllInput = true;
        }
    }

    public void SetControl(GameObject control)
    {
        mControls.Add(control);
        // Passing true keeps the control's world position while moving it under mControlRoot.
        control.transform.SetParent(mControlRoot, true);
    }

    public void Clear()
    {
        for (int i = 0; i < mControls.Count; i++)
        {
            // DestroyImmediate removes the objects within this call rather than at frame end, so a
            // step chained right after sees none of them.
            GameObject.DestroyImmediate(mControls[i]);
        }
        mControls.Clear();
        mControlFuncs.Clear();
    }

    public void OnDestroy()
    {
        Clear();
        GameFlow.BlockAllInput = false;
    }

    /// <summary>
    /// 外部接口，更新引导（引导ID与Step）
    /// </summary>
    /// <param name="guideId"></param>
    /// <param name="guideStep"></param>
    public void UpdateGuide(short guideId, short guideStep) 
    {
        // The request is logged and dropped, not queued.
        if (mMutex)
        {
            Debug.Log(string.Format("Try UpdateGuide {0}, {1} when Mutex is true", guideId, guideStep));
            return;
        }

        // Set before the coroutine runs, so CurGuide already reports the new guide during the
        // step's delay.
        mCurGuide = guideId;

        mMutex = true;
        Coroutines.Append(gameObject, StateUpdateGuide(guideId, guideStep), "UpdateGuide");
    }

    IEnumerable StateUpdateGuide(short guideId, short guideStep)
    {
        Debug.Log(string.Format("begin {0}, {1}", guideId, guideStep));

        mGuideData = GuideTable.Get(guideId);
        mStepData = null;
        // Steps are matched by mIndex, not by array position; if none matches, mStepData stays
        // null and nothing is shown.
        for (int i = 0; i < mGuideData.mStepCount; i++)
        {
            if (mGuideData.mSteps[i].mIndex == guideStep)
            {
                mStepData = mGuideData.mSteps[i];
                break;
            }
        }

        if (mStepData != null)
        {
            gameObject.SetActive(true);
            // During the delay the blocker follows mLockOnDelay; after it, the blocker follows
            // mLockOnGuide.
            mBlocker.gameObject.SetActive(mStepData.mLockOnDelay);
            // The hand, mask, dialogue, triggers and extra roots start hidden, so nothing from the
            // previous step shows during the delay.
            mHandleRoot.gameObject.SetActive(false);
            mMask.gameObject.SetActive(false);
            mDialogueRoot.gameObject.SetActive(false);
            mSpeakFinishTrigger.gameObject.SetActive(false);
            mDialogueOnlyEndTrigger.gameObject.SetActive(false);
            mNextDlgTips.gameObject.SetActive(false);
            for(int i = 0; i < mExtraUIRoots.Length; ++i)
            {
                if (null != mExtraUIRoots[i])
                {
                    mExtraUIRoots[i].gameObject.SetActive(false);
                }
            }

            yield return CoroutineUtils.Wait(mStepData.mDelay);
            mBlocker.gameObject.SetActive(mStepData.mLockOnGuide);
            // Only AtBegining shows the mask at this point; OnSpeakFinish later shows it for every
            // type except NoMask.
            mMask.gameObject.SetActive(mStepData.mBlackMask == GuideTable.BlackMaskType.AtBegining);

            // Unity's Invoke calls a method of this component by name, so mEnterEvent must match
            // one of the event methods below, such as DefaultEventProcesser or Event_202_3.
            Invoke(mStepData.mEnterEvent, 0);

            // With no dialogue, the controls are built at once through OnSpeakFinish(false);
            // otherwise Speak schedules the same coroutine from the typewriter's finish callback.
            if (!Speak())
            {
                Coroutines.Clear(mDialogueRoot.gameObject);
                Coroutines.Append(mDialogueRoot.gameObject, OnSpeakFinish(false), "SpeakFinish");
            }
        }
    }


    public bool Speak()
    {
        // Callbacks added by earlier steps are removed first; otherwise they would also fire when
        // this text finishes.
        mTypeWriteEffect.onFinished.Clear();

        if (mStepData.mWords == EMPTY_DIALOGUE)
        {
            return false;
        }
        
        mDialogueRoot.gameObject.SetActive(true);
        UIHider.Show(UIHider.Layer.GuideDialogue, false);
        

        mSpeakFinishTrigger.gameObject.SetActive(true);

        mWords.text = Localization2.Get(mStepData.mWords);
        // Ten characters per second, each fading in over 0.5 s, so a 40-character line takes about
        // four seconds to type; ResetToBeginning restarts the effect for the new text.
        mTypeWriteEffect.fadeInTime = 0.5f;
        mTypeWriteEffect.charsPerSecond = 10;
        mTypeWriteEffect.ResetToBeginning();

        // When typing ends, the controls appear after OnSpeakFinish's one-second wait.
        mTypeWriteEffect.onFinished.Add(new EventDelegate(() => 
        {
            Coroutines.Clear(mDialogueRoot.gameObject);
            Coroutines.Append(mDialogueRoot.gameObject, OnSpeakFinish(true), "SpeakFinish");
        }));
        return true;
    }

    public void PlayHandleVFX(Transform target)
    {
        // AddMissingComponent reuses an updater already on the hand root, so repeated calls
        // retarget it instead of stacking components.
        GuidePositionUpdater gpu = NGUITools.AddMissingComponent<GuidePositionUpdater>(mHandleRoot.gameObject);
        gpu.Set(mHandleRoot, target);

        mHandleRoot.gameObject.SetActive(true);

        // The hand bobs in local space between y 96 and y 136 (96 + 40), ping-ponging with
        // ease-out over a 0.4 duration.
        Vector3 from = new Vector3(0.0f, 96.0f, 0.0f);
        Vector3 to = new Vector3(from.x, from.y + 40.0f, from.z);
        mHandleTweener = mHandle.gameObject.Begin(() => { return from; }, (Vector3 x) => { mHandle.localPosition = x; }, to, 0.4f);
        mHandleTweener.style = UITweener.Style.PingPong;
        mHandleTweener.method = UITweener.Method.EaseOut;
    }
    public void OnSpeakerFinishTrigger()
    {
        // Finish jumps the typewriter straight to its full text.
        mTypeWriteEffect.Finish();
    }

    IEnumerable OnSpeakFinish(bool fadeOutDialogue)
    {
        if (fadeOutDialogue)
        {
            // Keeps the finished text readable for one second; skipped when the step had no
            // dialogue.
            yield return CoroutineUtils.Wait(1.0f);
        }

        mSpeakFinishTrigger.gameObject.SetActive(false);
        // Every mask type except NoMask is shown from here on, including AtBegining, which may
        // already be on.
        mMask.gameObject.SetActive(mStepData.mBlackMask != GuideTable.BlackMaskType.NoMask);
        for (int i = 0; i < mStepData.mControlCount; i++)
        {
            GuideTable.ControlItem data = mStepData.mControls[i];

            GameObject clone;
            GameObject src;
            // Each copy is placed at its source's position under mControlRoot.
            CloneControl(data.mControlName, out src, out clone);

            // Only controls with a function name get a click listener and a mControlFuncs entry;
            // the rest sit in mControls for cleanup and for the cursor.
            if (string.Empty != data.mFuncName)
            {
                AttechGuideEventLitsner(clone);
                CloneControlInfo info = new CloneControlInfo();
                info.mCloneCtrl = clone;
                info.mSourceCtrl = src;
                info.mFunc = data.mFuncName;
                mControlFuncs.Add(clone, info);
            }
            mControls.Add(clone);
        }

        // mCursorPos indexes mControls: with three controls, 2 points the hand at the third clone,
        // while -1 or 3 shows no hand.
        if (mStepData.mCursorPos >= 0 && mControls.Count > mStepData.mCursorPos)
        {
            PlayHandleVFX(mControls[mStepData.mCursorPos].transform);
        }

        // Both the end trigger and the next tip are shown only for DialogueOnly steps.
        mDialogueOnlyEndTrigger.gameObject.SetActive(mStepData.mGuideType == GuideTable.GuideType.DialogueOnly);
        Debug.Log(LocalGuide.Instance.CurStep);
        mNextDlgTips.gameObject.SetActive(mStepData.mGuideType == GuideTable.GuideType.DialogueOnly);
    }

    public void OnCloneControlClick(GameObject Sender)
    {
        // Sender is the object holding the BoxCollider, which is a key only when the collider sits
        // on the clone's root; then the clone's function is invoked by name, while a collider on a
        // child advances the step directly.
        if (mControlFuncs.ContainsKey(Sender))
        {
            string func = mControlFuncs[Sender].mFunc;
            Invoke(func, 0.0f);
        }
        else
        {
            MoveNextStep();
        }
    }

    public void OnDialogueOnlyFinishTrigger()
    {
        MoveNextStep();
    }

    void MoveNextStep()
    {
        // Clear runs first, so the finished step's controls are destroyed before any chained step
        // builds new ones.
        Clear();
        gameObject.SetActive(false);
        mHandleRoot.gameObject.SetActive(false);
        // The mutex drops before LocalGuide advances, so UpdateGuide below accepts the call.
        mMutex = false;
        LocalGuide.Instance.MoveNextStep();

        Debug.Log(string.Format("end {0}, {1}, next is {2}, {3}", mGuideData.mID, mStepData.mIndex, LocalGuide.Instance.CurGuide, LocalGuide.Instance.CurStep ));

        // Chains only within the same guide. For example, step 1 with mHasSibling and LocalGuide
        // now at step 2 starts UpdateGuide(id, 2) at once; a next step of 0 or less, or no
        // sibling, leaves the panel hidden.
        if (LocalGuide.Instance.CurStep > 0 && mStepData.mHasSibling)
        {
            UpdateGuide(mGuideData.mID, LocalGuide.Instance.CurStep);
        }
    }

    bool CloneControl(string name, out GameObject src, out GameObject clone)
    {
        clone = null;
        src = Find(name);
        if (null == src)
        {
            Debug.LogError("Missing control : " + name);
            return false;
        }

        // Copying the name back below drops the "(Clone)" suffix that Instantiate adds.
        clone = (GameObject)GameObject.Instantiate(src);
        Transform ct = clone.transform;
        // Parenting under the source's parent first makes the copied local rotation and scale
        // match the source; the second SetParent keeps that world pose while moving the clone
        // under mControlRoot.
        ct.SetParent(src.transform.parent, false);
        ct.localRotation = src.transform.localRotation;
        ct.localScale = src.transform.localScale;
        ct.name = src.transform.name;

        ct.SetParent(mControlRoot, true);
        // From now on the clone is moved to the source's world position every frame.
        clone.AddComponent<GuidePositionUpdater>().Set(clone.transform, src.transform);

        return true;
    }

    void AttechGuideEventLitsner(GameObject target)
    {
        // The listener goes on the first BoxCollider in the clone or its children; a clone without
        // one gets no listener.
        BoxCollider col = target.GetComponentInChildren<BoxCollider>();
        if(null != col)
            UIEventListener.Get(col.gameObject).onClick = OnCloneControlClick;
    }

    public static GameObject Find(string name, GameObject parent = null)
    {
        if (parent == null)
        {
            // The first path segment is found globally and the rest is resolved as a child path;
            // for example, "A/B/C" finds A with GameObject.Find and then its child "B/C".
            string[] names = name.Split('/');
            return FindByHierarchyName(names, parent);
        }
        
        // With a parent given, name is used directly as a child path.
        return parent.transform.FindChild(name).gameObject;
    }

    private static GameObject FindByHierarchyName(string[] names, GameObject parent)
    {
        if (parent == null)
        {
            if (names.Length <= 1)
            {
                // A single-segment name is a plain global GameObject.Find.
                return GameObject.Find(names[0]);
            }
            else
            {
                parent = GameObject.Find(names[0]);
                if (parent == null)
                {
                    return null;
                }
                else
                {
                    // Drops the first segment; the recursive call has a parent, so it rejoins the
                    // rest with '/' and resolves it in one FindChild.
                    string[] newNames = new string[names.Length - 1];
                    System.Array.Copy(names, 1, newNames, 0, names.Length - 1);
                    return FindByHierarchyName(newNames, parent);
                }
            }
        }
        else
        {
            string name = string.Join("/", names);
            return parent.transform.FindChild(name).gameObject;
        }
    }


    #region 事件触发预先定义

    //默认
    void DefaultEventProcesser()
    {
        
    }
    //201 - 2
    void Event_201_2()
    {
        Debug.Log("Event_201_2");
        // Loads the tank picker scene; the picker advances the guide itself once the server
        // confirms.
        GuideChooseTank.Show();
    }

    void Event_202_2()
    {
        Debug.Log("Event_201_2");
        // Movement stays off until StateWeaknessRearClick sets it back to true.
        AnalogStick.Moveable = false;
    }

    //202 - 3
    void Event_202_3()
    {
        Debug.Log("Event_202_3");

        Coroutines.Append(gameObject, State_Event_202_3(), "Event_202_3");
        
    }

    IEnumerable State_Event_202_3()
    {
        yield return CoroutineUtils.Wait(0.0f);
        // Adding the root to mControls means Clear destroys it when the step ends.
        ROOT_202_3.gameObject.SetActive(true);
        mControls.Add(ROOT_202_3.gameObject);
    }

    //202 - 4
    void Event_202_4()
    {
        Debug.Log("Event_202_4");

        // Starts at the front view; the click handlers below move to side, then rear, then end the
        // step.
        mWeaknessFront.gameObject.SetActive(true);
        mWeaknessSide.gameObject.SetActive(false);
        mWeaknessRear.gameObject.SetActive(false);

        ROOT_202_4.gameObject.SetActive(true);
        mControls.Add(ROOT_202_4.gameObject);
    }

    //203 - 0
    void Event_203_0()
    {
        Debug.Log("Event_203_0");
        // Unlike the 202 roots, this one is not added to mControls, so Clear leaves it alone.
        Root_203_0.gameObject.SetActive(true);
    }

    //204 - 1
    void Event_204_1()
    {
        Debug.Log("Event_204_1");
        // Hidden again by OnGuideVehicleChange.
        Root_204_1.gameObject.SetActive(true);
    }


    // 默认的func
    void DefaultFunc()
    {
        // 下一步
        MoveNextStep();
    }

    // 202- 4
    void On_202_4_Click()
    {
        Debug.Log("On_201_4_Click");
        CloneControlInfo info = mControlFuncs[mControls[0]];
        MoveNextStep();
    }

    void OnGuideVehicleChange()
    {
        // Runs on every GuideVehicleChange event, whichever step is active.
        Root_204_1.gameObject.SetActive(false);
        MoveNextStep();
    }

    void OnGuideLobbyVehicleChange()
    {
        // Like the battle handler, this runs on every lobby vehicle change, whichever step is
        // active.
        Root_205_1.gameObject.SetActive(false);
        MoveNextStep();
    }

    void OnRenameResult(ushort res)
    {
        // Only guide 203 step 0 reacts to the server's rename answer; other steps ignore it.
        if (LocalGuide.Instance.CurGuide == 203 && LocalGuide.Instance.CurStep == 0)
        {
            // A nonzero result shows the name-exists popup and leaves the step open for another
            // try.
            if (res != 0)
            {
                Popup.Show(Localization2.Get("login_role_name_exist"));
                return ;
            }

            MoveNextStep();
        }
    }

    public void OnWeaknessFrontClick()
    {
        // Each view click waits one second on the clicked object, then switches to the next view.
        Coroutines.Append(mWeaknessFront.gameObject, StateWeaknessFrontClick(), "ShowFrontForOneSecond");
    }

    IEnumerable StateWeaknessFrontClick()
    {
        yield return CoroutineUtils.Wait(1.0f);
        mWeaknessFront.gameObject.SetActive(false);
        mWeaknessSide.gameObject.SetActive(true);
        mWeaknessRear.gameObject.SetActive(false);
    }

    public void OnWeaknessSideClick()
    {
        Coroutines.Append(mWeaknessSide.gameObject, StateWeaknessSideClick(), "ShowSideForOneSecond");
    }

    IEnumerable StateWeaknessSideClick()
    {
        yield return CoroutineUtils.Wait(1.0f);
        mWeaknessFront.gameObject.SetActive(false);
        mWeaknessSide.gameObject.SetActive(false);
        mWeaknessRear.gameObject.SetActive(true);
    }

    public void OnWeaknessRearClick()
    {
        Coroutines.Append(mWeaknessRear.gameObject, StateWeaknessRearClick(), "ShowRearForOneSecond");
    }

    IEnumerable StateWeaknessRearClick()
    {
        yield return CoroutineUtils.Wait(1.0f);
        mWeaknessFront.gameObject.SetActive(false);
        mWeaknessSide.gameObject.SetActive(false);
        mWeaknessRear.gameObject.SetActive(false);
        // Re-enables the stick that Event_202_2 turned off, then ends the step.
        AnalogStick.Moveable = true;
        MoveNextStep();
    }

    public void OnRandomNameClick()
    {
        mUserName.value = UserNameTable.GetRandomName();
    }

    public void OnButtonNameOKClick()
    {
        // An empty name is ignored without feedback.
        if (String.IsNullOrEmpty(mUserName.value))
        {
            return;
        }
        // Only the first failing check is reported, in this order: length over 16 UTF-16
        // characters, a bot-name clash, then a censored word or Defines.InvalidStringPattern. A
        // 17-character censored name therefore gets the length popup.
        int inputLength = mUserName.value.Length;

        if (inputLength > 16)
        {
            Popup.Show(string.Format(Localization2.Get("guide_name_length"), 16));
        }
        else if (BotName.Overlap(mUserName.value))
        {
            Popup.Show(Localization2.GetBold("login_role_name_exist"));
        }
        else if (Censorship.ContainsCensoredWord(mUserName.value) ||
            System.Text.RegularExpressions.Regex.IsMatch(mUserName.value, Defines.InvalidStringPattern))
        {
            Popup.Show(Localization2.GetBold("username_censored"));
        }
        else
        {
            // The result arrives later through the Rename event, which OnRenameResult handles.
            ServerUtils.Rename(mUserName.value);
        }
    }

    #endregion

    /// <summary>
    /// Built per clickable clone in OnSpeakFinish; mFunc is the name OnCloneControlClick invokes.
    /// </summary>
    public class CloneControlInfo
    {
        public GameObject mCloneCtrl;
        public GameObject mSourceCtrl;
        public string mFunc;
    }

   
}

/// <summary>
/// Position updater.
/// 引导专用，坐标更新器。
/// </summary>
public class GuidePositionUpdater : MonoBehaviour
{
    /// <summary>
    /// mSource is the transform that gets moved; mDest is the one it follows.
    /// </summary>
    Transform mSource;
    Transform mDest;

    public void Set(Transform src, Transform dst)
    {
        mSource = src;
        mDest = dst;
    }

    void Update()
    {
        // Copies world position only, every frame; a destroyed end compares equal to null through
        // Unity's operator, which stops the copying.
        if (null != mSource && null != mDest)
        {
            mSource.transform.position = mDest.transform.position;
        }
    }
}

public class GuideTankSlot : MonoBehaviour
{
	/// <summary>
	/// Shared by every slot, so selecting one deselects the last; the instance property Current
	/// returns this shared value.
	/// </summary>
	static GuideTankSlot mCurrent;
	public GuideTankSlot Current { get { return mCurrent; } }

	public Action<GuideTankSlot> onItemClick;

	public GameObject normalRoot;
	public GameObject highlightRoot;
	public UILabel	name;
	public UILabel	className;
    public UILabel  name1;
    public UILabel  className1;

	int mIndex;
	public int Index { get { return mIndex; } }

    public void SetData(int  index, short tankKind)
    {
        mIndex = index;
        TankTable.Data data = TankTable.Get(tankKind);
        name.text = Localization2.Get(data.mNameKey);
        name1.text = Localization2.Get(data.mNameKey);
        // The class enum is cast to its number to build the key; class value 2 gives
        // "vehicle_class_2".
        className.text = Localization2.Get("vehicle_class_" + ((int)data.mClass));
        className1.text = Localization2.Get("vehicle_class_" + ((int)data.mClass));
    }

	public void Select()
	{
		normalRoot.SetActive(false);
		highlightRoot.SetActive(true);
	}

	public void Deselect()
	{
		normalRoot.SetActive(true);
		highlightRoot.SetActive(false);
	}

	public void OnClick()
	{
		// Clicking the slot that is already selected deselects and reselects it, so it stays
		// highlighted and the callback still fires.
		if(null != mCurrent)
		{
			mCurrent.Deselect();
		}
		Select();
		mCurrent = this;

		if(onItemClick != null)
			onItemClick(this);
	}
}
