/*
 * Runs one step of a guided tutorial over the live UI. UpdateHandbook looks the step up in
 * HandbookTable and queues a coroutine that waits the step's delay, calls its enter event by name,
 * and shows typed dialogue. Speak or its skip path then hands off to OnSpeakFinish, which copies
 * the named controls onto this panel's root and points a bouncing hand at one of them. A click on
 * a copy, or the dialogue-only trigger, leads to MoveNextStep, which destroys the copies, releases
 * the mutex, advances LocalHandbook and can start the next sibling step at once. Step, handbook
 * and copy lists are shared across these calls and are only valid between UpdateHandbook and
 * MoveNextStep.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HandbookPanel : MonoBehaviour
{
    [SerializeField]
    private Transform mControlRoot = null;
    [SerializeField]
    private Transform mBlocker = null;
    [SerializeField]
    private UISprite mMask = null;
    [SerializeField]
    private UILabel mWords = null;
    [SerializeField]
    private TypewriterEffect mTypeWriteEffect = null;
    /// <summary>
    /// Handbook and step rows for the step now playing; both are read again by OnSpeakFinish and
    /// MoveNextStep after the coroutine has yielded.
    /// </summary>
    private HandbookTable.HandbookItem mHandbookData = null;
    private HandbookTable.StepItem mStepData = null;
    [SerializeField]
    private Transform mSpeakFinishTrigger = null;
    [SerializeField]
    private Transform mDialogueOnlyEndTrigger = null;
    [SerializeField]
    private Transform mNextDlgTips = null;
    [SerializeField]
    private Transform mDialogueRoot = null;
    [SerializeField]
    private Transform mHandle = null;
    [SerializeField]
    private Transform mHandleRoot = null;
    private TweenVector3 mHandleTweener = null;
    //------------------------------
    private const string EMPTY_DIALOGUE = "guide_dlg_0";
    [SerializeField]
    private Transform[] mExtraUIRoots;
    //------------------------------
    private List<GameObject> mControls = new List<GameObject>();
    /// <summary>
    /// Maps a copy to the function name that OnCloneControlClick calls when that copy is clicked; a
    /// copy without an entry just advances the step.
    /// </summary>
    private Dictionary<GameObject, CloneControlInfo> mControlFuncs = new Dictionary<GameObject, CloneControlInfo>();
    /// <summary>
    /// Local positions for the dialogue root; Speak picks the centre one when the step sets
    /// mDialogueMoveCenter.
    /// </summary>
    private Vector3 mDialoguePos = new Vector3(-18, -258, 0);
    private Vector3 mDialoguePosCenter = new Vector3(-276, 0, 0);
    //--------------------------
    [Header("1001")]
    [SerializeField]
    private Transform Root_1001_1;
    [SerializeField]
    private Transform Root_1001_3;
    //--------------------------
    [Header("1003")]
    [SerializeField]
    private Transform Root_1003_2;
    [SerializeField]
    private Transform Root_1003_3;
    //---------------------------
    [Header("1004")]
    [SerializeField]
    private Transform Root_1004_2;
    [SerializeField]
    private Transform Root_1004_3;
    //-----------------------------
    private bool mMutex = false;
    private short mCurHandbook = 0;

    public bool Mutex
    {
        get { return mMutex; }
    }

    public short CurHandbook
    {
        get { return mCurHandbook; }
    }

    //-------------------------------------------------------
    private void Start()
    {

    }

    //--------------------------------------------------------
    public void SetControl(GameObject control)
    {
        mControls.Add(control);
        control.transform.SetParent(mControlRoot, true);
    }

    public void Clear()
    {
        for (int i = 0; i < mControls.Count; i++)
            DestroyImmediate(mControls[i]);
        mControls.Clear();
        mControlFuncs.Clear();
    }

    public void OnDestroy()
    {
        Clear();
    }
    //----------------------------------------------------------------

    public void UpdateHandbook(short bookId,short bookStep)
    {
        // Rejects a new step while the current one has not been ended by MoveNextStep.
        if(mMutex)
        {
            Debug.Log(string.Format("Try UpdateHandbook {0}, {1} when Mutex is true",bookId, bookStep));
            return;
        }
        mCurHandbook = bookId;
        mMutex = true;
        Coroutines.Append(this.gameObject, StateUpdateHandbook(bookId, bookStep),"UpdateHandbook");
    }

    //--------------------------------------
    IEnumerable StateUpdateHandbook(short bookId, short bookStep)
    {
        Debug.Log(string.Format("begin {0}, {1}", bookId, bookStep));
        // Linear search of the handbook's steps by mIndex; if no step matches, mStepData stays
        // null and nothing is shown.
        mHandbookData = HandbookTable.Get(bookId);
        mStepData = null;
        for (int i = 0; i < mHandbookData.mStepCount; i++)
        {
            if(mHandbookData.mSteps[i].mIndex == bookStep)
            {
                mStepData = mHandbookData.mSteps[i];
                break;
            }
        }
        if (mStepData != null)
        {
            gameObject.SetActive(true);
            // During the delay the blocker follows mLockOnDelay; after the wait it is set again
            // from mLockOnHandbook.
            mBlocker.gameObject.SetActive(mStepData.mLockOnDelay);
            mHandleRoot.gameObject.SetActive(false);
            mMask.gameObject.SetActive(false);
            mDialogueRoot.gameObject.SetActive(false);
            mSpeakFinishTrigger.gameObject.SetActive(false);
            mDialogueOnlyEndTrigger.gameObject.SetActive(false);
            mNextDlgTips.gameObject.SetActive(false);
            //-------------------------------
            for (int i = 0; i < mExtraUIRoots.Length; i++)
            {
                if (null != mExtraUIRoots[i])
                    mExtraUIRoots[i].gameObject.SetActive(false);
            }
            //-------------------------------
            yield return CoroutineUtils.Wait(mStepData.mDelay);
            //-----------------------------------
            mBlocker.gameObject.SetActive(mStepData.mLockOnHandbook);
            mMask.gameObject.SetActive(mStepData.mBlackMask == HandbookTable.BlackMaskType.AtBegining);
            // MonoBehaviour.Invoke looks the method up by name, so the Event_ methods below are
            // reached from step data rather than direct calls.
            Invoke(mStepData.mEnterEvent, 0);
            if (!Speak())
            {
                // Without dialogue the same finish sequence Speak would queue is started at once,
                // with no one-second pause.
                Coroutines.Clear(mDialogueRoot.gameObject);
                Coroutines.Append(mDialogueRoot.gameObject, OnSpeakFinish(false), "SpeakFinish");
            }
        }
    }
    
    public bool Speak()
    {
        // Drops the callback left by an earlier step, so only this step's finish handler runs.
        mTypeWriteEffect.onFinished.Clear();
        //-------
        if (mStepData.mWords == EMPTY_DIALOGUE)
            return false;
        //-------
        if (mStepData.mDialogueMoveCenter)
            mDialogueRoot.localPosition =  mDialoguePosCenter;
        else
            mDialogueRoot.localPosition = mDialoguePos;
        mDialogueRoot.gameObject.SetActive(true);
        UIHider.Show(UIHider.Layer.GuideDialogue,false);
        //------------------------------
        mSpeakFinishTrigger.gameObject.SetActive(true);
        //----------------------------
        mWords.text = Localization2.Get(mStepData.mWords);      
        mTypeWriteEffect.fadeInTime = 0.5f;
        mTypeWriteEffect.charsPerSecond = 10;
        mTypeWriteEffect.ResetToBeginning();
        // When the typewriter ends, either on its own or through OnSpeakerFinishTrigger, the
        // control setup is queued on the dialogue root.
        mTypeWriteEffect.onFinished.Add(new EventDelegate(() =>
        {
            Coroutines.Clear(mDialogueRoot.gameObject);
            Coroutines.Append(mDialogueRoot.gameObject, OnSpeakFinish(true), "SpeakFinish");
        }));
        return true;
    }

    public void PlayHandleVFX(Transform target)
    {
        // Keeps the hand root positioned over the target through GuidePositionUpdater; the
        // component is added once and reused.
        var binder = NGUITools.AddMissingComponent<GuidePositionUpdater>(mHandleRoot.gameObject);
        binder.Set(mHandleRoot, target);
        //----
        mHandleRoot.gameObject.SetActive(true);
        // The hand bobs between local y 96 and 136 (96 plus 40) every 0.4 seconds, ping-pong with
        // ease-out.
        Vector3 from = new Vector3(0,96,0);
        Vector3 to = new Vector3(from.x, from.y + 40, from.z);
        mHandleTweener = NGUITweenerExtension.Begin(mHandle.gameObject, () => from, x => mHandle.localPosition = x, to, 0.4f);
        mHandleTweener.style = UITweener.Style.PingPong;
        mHandleTweener.method = UITweener.Method.EaseOut;
    }
    //dialogue end
    //----------------------------------------------
    public void OnSpeakerFinishTrigger()
    {
        // Cuts the typing short; the onFinished delegate set in Speak then starts
        // OnSpeakFinish(true).
        mTypeWriteEffect.Finish();
    }

    IEnumerable OnSpeakFinish(bool fadeOutDialogue)
    {
        // After typed dialogue the text stays up for one more second before the controls appear.
        if (fadeOutDialogue)
            yield return CoroutineUtils.Wait(1f);
        mSpeakFinishTrigger.gameObject.SetActive(false);
        // The mask shows for both AtBegining and any other type except NoMask, so a mask turned on
        // at step start stays on.
        mMask.gameObject.SetActive(mStepData.mBlackMask != HandbookTable.BlackMaskType.NoMask);
        //-------------------------
        for (int i = 0; i < mStepData.mControlCount; i++)
        {
            HandbookTable.ControlItem controlData = mStepData.mControls[i];
            GameObject src, clone;
            // The out arguments are in swapped order against CloneControl's parameter names, so
            // here clone holds the original control and src holds the new copy.
            if (!CloneControl(controlData.mControlName, out clone, out src))
                continue;
            // Only copies with a function name get a click listener and a map entry; the others
            // are still shown and destroyed with the step.
            if (string.Empty != controlData.mFuncName)
            { 
                //for clone events
                AttechGuideEventLitsner(src);
                //--------------
                CloneControlInfo info = new CloneControlInfo();
                info.mCloneCtrl = src;
                info.mSourceCtrl = clone;
                info.mFunc = controlData.mFuncName;
                mControlFuncs.Add(src, info);
            }
            mControls.Add(src);
        }
        //---
        if (mStepData.mCursorPos >= 0 && mControls.Count > mStepData.mCursorPos)
            PlayHandleVFX(mControls[mStepData.mCursorPos].transform);
        mDialogueOnlyEndTrigger.gameObject.SetActive(mStepData.mHandbookType == HandbookTable.HandbookType.DialogueOnly);
        Debug.Log(LocalHandbook.Instance.CurStep);
        mNextDlgTips.gameObject.SetActive(mStepData.mHandbookType == HandbookTable.HandbookType.DialogueOnly);
    }

    public void OnCloneControlClick(GameObject Sender)
    {
        // Sender is the object holding the BoxCollider that AttechGuideEventLitsner wired, and it
        // finds an entry only when that object is the copy used as the key.
        if (mControlFuncs.ContainsKey(Sender))
        {
            string func = mControlFuncs[Sender].mFunc;
            Invoke(func, 0);
        }
        else MoveNextStep();
    }

    public void OnDialogueOnlyFinishTrigger()
    {
        MoveNextStep();
    }

    private void MoveNextStep()
    {
        // Clear and deactivation come before the mutex is released, so the step started below
        // begins from an empty panel.
        Clear();
        gameObject.SetActive(false);
        mHandleRoot.gameObject.SetActive(false);
        mMutex = false;
        LocalHandbook.Instance.MoveNextStep();
        //---- for debug
        Debug.Log(string.Format("end {0}, {1}, next is {2}, {3}", mHandbookData.mID, mStepData.mIndex, LocalHandbook.Instance.CurHandbook, LocalHandbook.Instance.CurStep));
        //---- end
        if(mStepData.mIndex >= mHandbookData.mMainStep)
            LocalHandbook.Instance.MarkAsComplete(mCurHandbook);
        //---- if there are more steps in next handbook. play it immediately.
        if (LocalHandbook.Instance.CurStep > 0 && mStepData.mHasSibling)
            UpdateHandbook(mHandbookData.mID, LocalHandbook.Instance.CurStep);
        //-------------------------------
    }

    //--------------------------------------------
    bool CloneControl(string name, out GameObject src, out GameObject clone)
    {
        clone = null;
        src = Find(name);
        if (null == src)
        {
            Debug.LogError("Missing control : " + name);
            return false;
        }
        clone = GameObject.Instantiate(src);
        Transform cloneTransform = clone.transform;
        // Parenting to the source's parent without keeping world space makes the copied local
        // rotation and scale mean the same as on the original.
        cloneTransform.SetParent(src.transform.parent, false);
        cloneTransform.localRotation = src.transform.localRotation;
        cloneTransform.localScale = src.transform.localScale;
        // Instantiate gives the copy a "(Clone)" suffix; restoring the source name keeps path
        // lookups and names the same.
        cloneTransform.name = src.transform.name;
        // Reparenting with world position kept moves the copy under the panel while it stays over
        // the original.
        cloneTransform.SetParent(mControlRoot, true);
        //add a component to keep same position with original control.
        var gpu = clone.AddComponent<GuidePositionUpdater>();
        gpu.Set(clone.transform, src.transform);
        //-------
        return true;
    }

    //-------------------------------
    void AttechGuideEventLitsner(GameObject target)
    {
        // Clicks are wired to the first BoxCollider found in the target or its children, not
        // necessarily the target itself.
        BoxCollider box = target.GetComponentInChildren<BoxCollider>();
        if (null != box)
        {
            UIEventListener.Get(box.gameObject).onClick = OnCloneControlClick;
        }
    }
    //--------------------------
    public static GameObject Find(string name, GameObject parent = null)
    {
        // With no parent the name is taken as a slash path starting at a scene object; with a
        // parent it goes straight to FindChild.
        if (parent == null)
        {
            string[] names = name.Split('/');
            return FindByHierarchyName(names, parent);
        }
        else
        {
            return parent.transform.FindChild(name).gameObject;
        }
    }

    private static GameObject FindByHierarchyName(string[] names, GameObject parent)
    {
        if (parent == null)
        {
            if (names.Length <= 1)
            {
                // A single segment is looked up through GameObject.Find over the active scene.
                return GameObject.Find(names[0]);
            }
            else
            {
                // The first segment finds the top object; the rest is then resolved relative to
                // it, e.g. "SkilltreeSection0/Grid/SkilltreeItem1" becomes
                // GameObject.Find("SkilltreeSection0") then FindChild("Grid/SkilltreeItem1").
                parent = GameObject.Find(names[0]);
                if (parent == null)
                {
                    return null;
                }
                else
                {
                    string[] newNames = new string[names.Length - 1];
                    Array.Copy(names, 1, newNames, 0, names.Length - 1);
                    return FindByHierarchyName(newNames, parent);
                }
            }
        }
        else
        {
            // The remaining segments are joined again, so FindChild resolves them as one relative
            // path.
            string concacNames = String.Join("/", names);
            var child = parent.transform.FindChild(concacNames);
            return child != null ? child.gameObject : null;
        }
    }
    //------------------------------------
    //Default event
    void DefaultEventProcesser()
    {

    }

    void Event_1001_1()
    {
        Debug.Log("Event_1001_1");
        Root_1001_1.gameObject.SetActive(true);
    }

    void Event_1001_3()
    {
        Debug.Log("Event_1001_3");
        Root_1001_3.gameObject.SetActive(true);
    }
    //-------------------------------
    void Event_1002_2()
    {
        Debug.Log("Event_1002_2");
        var srcItemCtrl = "SkilltreeSection0/Grid/SkilltreeItem1";
        GameObject src, clone;
        // Here the argument order matches the parameters, so clone is the new copy and src the
        // original.
        CloneControl(srcItemCtrl, out src, out clone);

        SkilltreeItem itemScript = clone.GetComponentInChildren<SkilltreeItem>();
        // Sets up the copy's skill tree item with 1 so that it is shown as its own item rather
        // than left as a copy of the source's state.
        itemScript.Setup(1);
        AttechGuideEventLitsner(clone);
        CloneControlInfo info = new CloneControlInfo();
        info.mCloneCtrl = clone;
        info.mSourceCtrl = src;
        // DefaultFunc makes a click on this copy end the step.
        info.mFunc = "DefaultFunc";
        mControlFuncs.Add(clone, info);
        mControls.Add(clone);
        //---
        PlayHandleVFX(clone.transform);
        //---
    }

    void Event_1002_3()
    {
        Debug.Log("Event_1002_3");
        SkilltreePanel.Instance.SetHandbookFlag(true);
    }

    //-------------------------------
    void Event_1003_2()
    {
        Debug.Log("Event_1003_1");
        Root_1003_2.gameObject.SetActive(true);
    }

    void Event_1003_3()
    {
        Root_1003_3.gameObject.SetActive(true);
    }
    //----------------------------------------
    void Event_1004_2()
    {
        Debug.Log("Event_1003_1");
        Root_1004_2.gameObject.SetActive(true);
    }

    void Event_1004_3()
    {
        Root_1004_3.gameObject.SetActive(true);
    }

    void DefaultFunc()
    {
        MoveNextStep();
    }

    //-------------------------------
    public class CloneControlInfo
    {
        /// <summary>
        /// guide system cloned this control . 
        /// </summary>
        public GameObject mCloneCtrl;
        /// <summary>
        /// this control it cloned from
        /// </summary>
        public GameObject mSourceCtrl;
        /// <summary>
        /// when mCloneCtrl clicked. call this function. 
        /// </summary>
        public string mFunc;
    }

    
   
}
