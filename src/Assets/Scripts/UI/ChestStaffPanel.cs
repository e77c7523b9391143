/*
 * Shows the staff obtained from opening a chest, either 1 or 5 cards, in an additively loaded
 * "ChestStaff" scene. Show stores the chest type and staff list in static fields. It then either
 * loads the scene, whose Start calls TransitionIn, or tells the live panel to redraw. The
 * recruiting coroutine plays effects, lays out and fades in cards, then shows how many chests
 * remain. The button opens the same number again or sends the player to the store.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ChestStaffPanel : UISystem {
	private static ChestStaffPanel mInstance;

    //Recruit
    [Header("Recruit")]
    public GameObject itemPrefab;    
    public Transform crewRecuitRoot;

    //List
    private List<ChestStaffItem> mStaffItems = new List<ChestStaffItem>();
    /// <summary>
    /// Static so Show can store the request before the scene and this component exist; Start reads
    /// it after loading.
    /// </summary>
    private static short mChestType = 0;
    private static List<short> mStaffs = new List<short>();

    //RemainCnt
    [Header("RemainCntRoot")]
    public GameObject remainCntRoot;
    public UILabel chestRemainCntLabel;
    public UISprite openBtnSprite;
    public UILabel openLabel;

	//effect
	private bool mJumpClicked = false;
	private List<GameObject> mItemEffects = new List<GameObject>();

    //Tween
    public GameObject ScaleRoot;

    public static ChestStaffPanel instance
    {
		get { return mInstance; }
    }

	void Start()
	{
		mInstance = this;
        TransitionIn();
	}

	void OnDestroy()
	{
        // Destroying the panel also unloads its additive scene and clears the singleton.
        SceneManager.UnloadSceneAsync("ChestStaff");
		mInstance = null;
	}
    
	protected override void TransitionIn() {
        ShowStaffs (true);
    }

	protected override void TransitionOut() {
		foreach (GameObject effect in mItemEffects) {
			GameObject.DestroyImmediate (effect);
		}
		mItemEffects.Clear ();

        GameObject.Destroy(this.gameObject);
    }

	/// <summary>
	/// The ID list is copied, so later changes by the caller don't affect the display. Counts other
	/// than 1 or 5 are stored but ignored for display.
	/// </summary>
	public static void Show(short chestType, List<short> staffIDs)
    {
        mChestType = chestType;
        mStaffs.Clear();
        foreach (short kind in staffIDs)
        {
            mStaffs.Add(kind);
        }
        if (mStaffs.Count != 1 && mStaffs.Count != 5)
        {
            return;
        }

        if (mInstance == null)
        {
            SceneManager.LoadScene("ChestStaff", LoadSceneMode.Additive);
        }
        else
        {
            mInstance.ShowStaffs(false);
        }
    }

    void ShowStaffs(bool opening)
    {
		// Clearing running coroutines first lets a repeated Show restart the sequence instead of
		// running two at once.
		Coroutines.Clear (this.gameObject, true);
        Coroutines.Append(this.gameObject, StateRecruiting(opening, mStaffs), "Recruiting");
    }

	System.Collections.IEnumerable StateRecruiting(bool opening,List<short> staffIDList)
    {
		List<Instance.Staff> staffList = new List<Instance.Staff> ();
		for (int i = 0; i < staffIDList.Count; ++i) {
			Instance.Staff staff = LocalInventory.Get<Instance.Staff> (staffIDList[i]);
			staffList.Add (staff);
		}


        remainCntRoot.gameObject.SetActive(false);

		for (int i = 0; i < mStaffItems.Count; ++i) {
			mStaffItems [i].gameObject.SetActive (false);
		}

		//delete effects
		foreach (GameObject effect in mItemEffects) {
			GameObject.DestroyImmediate (effect);
		}
		mItemEffects.Clear ();

		//show item after effect
		mJumpClicked = false;
		// The opening effect plays only on the first show after the scene loads; later Show calls
		// go straight to the cards.
		if (opening) 
		{
			GameObject effect = UIEffect.Play ("recruit_1", true, true);
			effect.SetActive (true);
			mItemEffects.Add (effect);
			yield return CoroutineUtils.WaitOrJump (1.5f,mJumpClicked);
		}

		//delete effects
		foreach (GameObject effect in mItemEffects) {
			GameObject.DestroyImmediate (effect);
		}
		mItemEffects.Clear ();

		// One rating-based effect per staff, added in the same order as the cards so
		// mItemEffects[i] belongs to mStaffItems[i].
		for (int i = 0; i < staffList.Count; ++i) 
		{
			var staffData = StaffTable.Get (staffList[i].mKind);

			string effectID = "recruit_0_" + staffData.mRating;
			GameObject effect = UIEffect.Play (effectID, true, true);
			mItemEffects.Add (effect);
		}
		for (int i = 0; i < staffList.Count; ++i) {
			// Cards are pooled: existing ones are reused, and new ones are instantiated and
			// parented only when the list is longer than the pool.
			if (mStaffItems.Count > i) 
			{
                mStaffItems[i].SetStaffInstance(staffList[i]);
            }
            else
            {
                var item = GameObject.Instantiate(itemPrefab).GetComponent<ChestStaffItem>();
                item.SetStaffInstance(staffList[i]);
				mStaffItems.Add(item);
				
				item.gameObject.transform.parent = crewRecuitRoot.transform ;
                item.gameObject.transform.localScale = Vector3.one;
            }

			if (staffList.Count == 5)
			{
				// Five cards sit 380 apart around the centre: i = 0 gives x = -760 and i = 4 gives
				// 760. The effect gets the same point scaled by ScaleRoot's x scale.
				Vector3 vec = new Vector3 (((i - 2) * 380), 98f, 0);
				mStaffItems [i].gameObject.transform.localPosition = vec;
				mItemEffects [i].transform.localPosition = vec * ScaleRoot.transform.localScale.x;
			}
			else
			{
				mStaffItems [i].gameObject.transform.localPosition = new Vector3 (0f, 98f, 0);
				mItemEffects [i].transform.localPosition = new Vector3 (0f, 98f, 0) * ScaleRoot.transform.localScale.x; 
			}
			mStaffItems [i].gameObject.SetActive (true);
			// Each card starts transparent and fades in over 0.3 s after a 0.3 s wait, so the
			// cards appear one after another.
			mStaffItems [i].GetComponent<UIWidget> ().alpha = 0;
			mItemEffects [i].SetActive (true);
			yield return CoroutineUtils.Wait (0.3f);
			TweenAlpha.Begin (mStaffItems [i].gameObject, 0.3f, 1.0f);
		}
        
        remainCntRoot.gameObject.SetActive(true);

		var chest = LocalInventory.GetChestByKind (Defines.ChestKinds [mChestType]);
		short count = (short)mStaffs.Count;
		long leftCout = 0;
		if(chest != null)
		{
			leftCout = chest.mStack;
		}
		// "Continue" text is shown only when the stack covers the same count; otherwise the button
		// offers to get more.
		if(leftCout>=count)
		{
			if(count==1)
			{
				openLabel.text = Localization2.GetBold ("chest_continueopen_one");
			}
			else if(count==5)
			{
				openLabel.text = Localization2.GetBold ("chest_continueopen_five");
			}
		}
		else
		{
			openLabel.text = Localization2.GetBold ("chest_getmore");
		}

		chestRemainCntLabel.text = string.Format(Localization2.GetBold("chest_remain_chestcnt"), leftCout);
    }

	/// <summary>
	/// Repeats the stack check from the coroutine. With enough chests it asks the server to open
	/// the same count; otherwise it closes this panel and opens the chest store.
	/// </summary>
	public void OnButtonOpenMoreOrGetMore()
	{
		var chest = LocalInventory.GetChestByKind(Defines.ChestKinds[mChestType]);
		short count = (short)mStaffs.Count;
		long cout = 0;
		if(chest != null)
		{
			cout = chest.mStack;
		}
		if(cout >= count)
		{
			ServerUtils.ChestOpen(mChestType, count, 0);
		}
		else
		{
			Remove();
			StorePanel.Show(Merchandise.Chest, true);
		}
	}

    public void OnBtnBackClick()
    {
        Remove();
    }
}
