/*
 * Keeps a static set of 18 display slots for lobby vehicle models, each with its instantiated
 * object, its kind and its vehicle data, and places the models under the child objects of
 * "RotationRoot". Start destroys models left over from an earlier instance, replaces the list and
 * rebuilds the empty slots. RefreshAppearance is a coroutine that builds one model with its decal
 * AO, swaps it into a slot and recounts the filled slots into InBattleCnt. The static Reset,
 * SetVisible and SetDirty calls only set static flags.
 */
using System.Collections;
using System.Collections.Generic;
using static Table;
using UnityEngine;

public class GarageExhibition : MonoBehaviour
{
    private static short onDisplay = 0;
    private static short onAppearance = 0;
    private static bool dirty = true;
    private static bool visible = true;

    public static GameObject mRotateRoot = null;
    public static GameObject mLobbySceneRoot = null;
    
    /// <summary>
    /// Static, so the slots and their models outlive this component until Start or OnDestroy resets
    /// them.
    /// </summary>
    public static List<DisplayItem> mOnDisplayList = new List<DisplayItem>();
	/// <summary>
	/// Number of slots holding a model, recounted after each RefreshAppearance.
	/// </summary>
	public static int InBattleCnt = 0;
    public class DisplayItem
    {
        public GameObject DisplayObj;
        public Instance.Vehicle Vehicle;
        /// <summary>
        /// -1 marks an empty slot.
        /// </summary>
        public short DisplayKind = -1;

        public DisplayItem(GameObject obj = null, short displaykind = -1, Instance.Vehicle vehicle = null)
        {
            DisplayObj = obj;
            DisplayKind = displaykind;
            Vehicle = vehicle; 
        }

        public void Reset()
        {
            // Destroys the model at once and returns the slot to its empty state.
            if (DisplayObj != null) GameObject.DestroyImmediate(DisplayObj);
            DisplayObj = null;
            DisplayKind = -1;
            Vehicle = null;
        }
      
    }

    private Camera mMainCam;

    /// <summary>
    /// Per-instance list of the anchors under RotationRoot; slot i is placed under anchor i.
    /// </summary>
    List<GameObject> mOnDisplayRootList = new List<GameObject>();
    void Start ()
	{
        for (int i = 0; i < mOnDisplayList.Count; i++)
        {
            if (mOnDisplayList[i].DisplayObj != null)
            {
                mOnDisplayList[i].Reset();
            }
        }
        mOnDisplayList = new List<DisplayItem>();
        ResetOnDisplayObject();
    }

    void Update()
    {
        if (!mMainCam) { mMainCam = Camera.main; }
        if (mMainCam != null)
        {
            if (!mMainCam.enabled) { return; }
        }
    }

	void OnDestroy()
	{
        for (int i = 0; i < mOnDisplayList.Count; i++)
        {
            mOnDisplayList[i].Reset();
        }
    }   

    private IEnumerable RefreshAppearance(short Kind, int Index, Instance.Vehicle vehicle)
    {
        // Index must be valid for both mOnDisplayList and mOnDisplayRootList, or the slot access
        // throws after the model is built.
        yield return VehicleUtils.Instantiate(Kind, false);
		var newAppearance = Coroutines.GetOutput<GameObject>(gameObject);
        newAppearance.SetActive(false);
        
		if (newAppearance != null)
		{
			yield return VehicleUtils.InstantiateDecalAO(Kind, true);
			var ao = Coroutines.GetOutput<GameObject>(gameObject);
			if (ao) {
				ao.SetActive(true);
				ao.transform.SetParent(newAppearance.transform, false);
			}
		}

        // Any model already in the slot is destroyed before the new one takes its place.
        if (mOnDisplayList[Index].DisplayObj != null) { mOnDisplayList[Index].Reset(); }
        mOnDisplayList[Index].DisplayObj = newAppearance;

        newAppearance.transform.parent = mOnDisplayRootList[Index].transform;
        newAppearance.transform.localPosition = Vector3.zero;        
		newAppearance.transform.localScale = Vector3.one;
        // Each model sits at its anchor's origin at unit scale, turned 38 degrees about y.
        newAppearance.transform.localRotation = Quaternion.Euler(0f, 38f, 0f);
        
        mOnDisplayList[Index].DisplayKind = Kind;
        mOnDisplayList[Index].Vehicle = vehicle;
		newAppearance.SetActive(true);

        int DisplayCnt = 0;
        for (int i = 0; i < mOnDisplayList.Count; i++)
        {
            if (mOnDisplayList[i].DisplayObj != null) { DisplayCnt++; } 
        }
        // e.g. with 3 of the 18 slots filled, InBattleCnt becomes 3.
        InBattleCnt = DisplayCnt;
    }

    private void ResetOnDisplayObject()
    {
        // GameObject.Find only returns active objects, and the roots are looked up again only when
        // the cached reference compares equal to null.
        if (mRotateRoot == null) mRotateRoot = GameObject.Find("RotationRoot");
        if (mLobbySceneRoot == null) mLobbySceneRoot = GameObject.Find("LobbySceneRoot");
        if (mRotateRoot != null && mOnDisplayRootList.Count == 0)
        {
            // Anchors are the direct children of RotationRoot in hierarchy order, and the list is
            // filled only once per instance.
            foreach (Transform trans in mRotateRoot.transform)
            {
                mOnDisplayRootList.Add(trans.gameObject);
            }
        }

        if (mOnDisplayList.Count == 0)
        {
			// Slots are created only when the list is empty, so there are always 18 after Start.
			for (int i = 0; i < 18; i++)
			{
                DisplayItem item = new DisplayItem(null, -1);
                mOnDisplayList.Add(item);
            }
        }   
    }

    public static void Reset()
    {
        ApplySetting();
    }

    public static void Set(short tankKind)
    {
    }

    private static void ApplySetting()
    {
        GarageExhibition.dirty = true;
    }

    private void SetDirty()
    {
        GarageExhibition.dirty = true;
    }

    public static void SetVisible(bool value)
    {
        GarageExhibition.visible = value;
    }
}
