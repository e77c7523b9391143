/*
 * Runs the development guide screen, which is loaded as an additive scene, and has two tabs:
 * level-up rewards and quest rewards. Show stores the wanted tab in a static field before loading
 * the scene, because Start on the new instance reads it to pick the first panel. Start then plays
 * the transition and scales the layout from BoxScale. Every frame, Update refreshes the count
 * badges on both tab anchors. Closing plays TransitionOut, destroys the object after a short
 * delay, and OnDestroy clears the static instance and unloads the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 开发指南界面
/// </summary>
public class DevelopGuidePanel : UISystem
{
   
	/// <summary>
	/// Each value is used as an index into panels, as an index into the tabsGrid children, and as
	/// the suffix of the localization key for the tab name.
	/// </summary>
	public enum DevelopTabIndex
    {
        LvUp = 0,
        QuestReward = 1,
        Count = 2,
    }

    #region Unity inspector
    public Transform[] panels;
    public UIGrid tabsGrid;
	public GameObject interactableTemplate;
	public Transform lvUpAnchor;
	public Transform questRewardAnchor;
	#endregion

	#region Variable-------------
	/// <summary>
	/// Badge objects are created only when first needed and kept here, so later frames reuse them
	/// instead of creating new ones.
	/// </summary>
	GameObject mLvUpEffect;
	GameObject mQuestRewardEffect;

    public GameObject TitleTexture;
    public GameObject BoxProgressScale;
    public GameObject LvUpScaleRoot;
    public Transform BoxScale;
	#endregion

    /// <summary>
    /// Static, so the tab chosen in Show is still there when Start runs in the newly loaded scene.
    /// OnTabChanged writes the last selected tab back here.
    /// </summary>
    private static DevelopTabIndex mTab = DevelopTabIndex.QuestReward;
    private static DevelopGuidePanel mInstance;
    #region Instance method

    /// <summary>
    /// This is null while no panel exists. DevelopQuestItem checks it before it closes the panel.
    /// </summary>
    public static DevelopGuidePanel instance
    {
        get { return mInstance; }
    }

    void OnDestroy()
    {
        mInstance = null;
        SceneManager.UnloadSceneAsync("DevelopGuide");
    }
    #endregion

	#region Public
    public static void Show(DevelopTabIndex tab)
    {
        mTab = tab;
        // Additive loading keeps the current scene underneath. The panel object comes from the
        // loaded scene, and its Start picks up mTab.
        SceneManager.LoadScene("DevelopGuide", LoadSceneMode.Additive);
    }
	#endregion
	
	#region Override Class UISystem
	protected override void TransitionIn()
	{
		UIHider.Hide(UIHider.Layer.BottomBar, true);
		Bokeh.SetIn();
		UIHider.HideImmediately(UIHider.Layer.SecondaryContent);
		UIHider.Show(UIHider.Layer.SecondaryContent);
	}
	protected override void TransitionOut()
	{
		UIHider.Hide(UIHider.Layer.SecondaryContent);
		UIHider.Show(UIHider.Layer.BottomBar, true);
		Bokeh.Lift();
		
		// The 0.2 second delay lets the hide transitions play before destruction, which then
		// triggers OnDestroy and the scene unload.
		gameObject.DelayedDestroy(0.2f);
	}
	#endregion
	void Start()
    {
        // Set before anything else, so callers can reach the panel as soon as it starts.
        mInstance = this;
        SetTab(mTab);        
		TransitionIn();

        // Only the x scale of BoxScale is applied to the title. The progress box copies the full
        // scale.
        TitleTexture.transform.localScale = new Vector3(BoxScale.transform.localScale.x, 1f, 1f);
        BoxProgressScale.transform.localScale = this.BoxScale.localScale;

        // For example, a BoxScale x of 0.75 moves LvUpScaleRoot to x = 62. A value of 0.8 or more
        // leaves it at the origin.
        if (BoxScale.transform.localScale.x < 0.8f)
        {
            LvUpScaleRoot.transform.localPosition = new Vector3(62f, 0f, 0f);
        }
        else
        {
            LvUpScaleRoot.transform.localPosition = Vector3.zero;
        }
    }

    void Update()
    {
        // The counts are recomputed every frame, so the badges follow redeems and progress without
        // subscribing to events.
        ShowAnchorEffect();
    }

    void SetTab(DevelopTabIndex tab)
    {
        // Hides every panel and puts every tab into its unselected look. OnTabChanged then turns
        // on the one requested.
        foreach (Transform trans in panels)
        {
            trans.gameObject.SetActive(false);
        }

        List<Transform> children = tabsGrid.GetChildList();
        int i = 0;
        foreach (Transform child in children)
        {
            child.GetChild(0).GetComponent<UISprite>().enabled = false;
            child.GetChild(1).GetComponent<UISprite>().enabled = true;

            // The key suffix is the child's position in grid order, so the order of the tab
            // children must match DevelopTabIndex.
            child.GetChild(2).GetComponent<UILabel>().text = string.Format(Localization2.Get("developguide_tabname_" + i));
            ++i;
        }

        OnTabChanged((int)tab);

    }

    // On tab clicked
    void OnTabChanged(int tab)
    {
        // The previously stored tab is switched off first. If tab equals mTab, the following
        // SetActive(true) wins.
        panels[(int)mTab].gameObject.SetActive(false);
        panels[tab].gameObject.SetActive(true);


        List<Transform> children = tabsGrid.GetChildList();
        // Child 0 is the sprite shown only on the selected tab, child 1 the sprite shown on the
        // other tabs, and child 2 the name label.
        children[(int)mTab].GetChild(0).GetComponent<UISprite>().enabled = false;
        children[(int)mTab].GetChild(1).GetComponent<UISprite>().enabled = true;
        children[(int)mTab].GetChild(2).GetComponent<UILabel>().text = string.Format(Localization2.Get("developguide_tabname_" + (int)mTab));

        children[tab].GetChild(0).GetComponent<UISprite>().enabled = true;
        children[tab].GetChild(1).GetComponent<UISprite>().enabled = false;
        children[tab].GetChild(2).GetComponent<UILabel>().text = string.Format(Localization2.Get("developguide_tabname_" + tab));

        // Stored last, so the next change can still find the tab being left.
        mTab = (DevelopTabIndex)tab;
    }

    public void OnClickTab()
    {
        List<Transform> children = tabsGrid.GetChildList();
        int i = 0;
        foreach (Transform child in children)
        {
            // UIButton2.current is the button firing this callback. Its position among the grid
            // children becomes the tab index.
            if (child.GetComponent<UIButton2>() == UIButton2.current)
            {
                break;
            }
            ++i;
        }
        OnTabChanged(i);
    }

    public void OnButtonBack()
    {
        Remove();
    }

    #region Animation
    /// <summary>
    /// Creates the badge lazily, only the first time it must be active. It returns the object,
    /// which the caller stores back into its field. For example, a count of 0 with no badge yet
    /// keeps null. A count of 3 instantiates the template under the anchor at its origin and sets
    /// the label to "3". An empty text leaves the label unchanged.
    /// </summary>
    GameObject RefreshInteractableNotification(GameObject effect, Transform anchor, bool active, string text = "")
	{
		if(effect == null)
		{
			if(active)
			{
				effect = Instantiate(interactableTemplate) as GameObject;
				effect.transform.SetParent(anchor, false);
				effect.transform.localPosition = Vector3.zero;
                if (text != string.Empty)
                {
                    UILabel label = effect.GetComponentInChildren<UILabel>();
                    if (label)
                    {
                        label.text = text;
                    }
                }
			}
		}
		
		// Update active
		if(effect != null)
		{
            // Calls SetActive only when the state actually changes, since this runs every frame.
            if (active != effect.activeSelf)
			{
				effect.SetActive(active);
                
			}

            // Rewrites the label each call, so a reused badge shows the current count.
            if (text != string.Empty)
            {
                UILabel label = effect.GetComponentInChildren<UILabel>();
                if(label)
                {
                    label.text = text;
                }
            }
        }
		
		return effect;
	}

	void ShowAnchorEffect()
	{
        // The level tab badge shows how many levels still have an unmarked reward.
        int notMarkedCount = LocalLvRewardMark.NotMarkedLvCount();
        mLvUpEffect = RefreshInteractableNotification(mLvUpEffect, lvUpAnchor, notMarkedCount > 0, notMarkedCount.ToString());

        int redeemableCount = LocalQuests.RedeemableCount(QuestTable.Quest.Kind.QuestReward);
        int numChestCanBeRedeemed = ActivityChest.NumChestCanBeRedeemed();
        // The quest tab badge adds redeemable quest rewards and claimable activity chests. For
        // example, 2 quests and 1 chest show "3".
        mQuestRewardEffect = RefreshInteractableNotification(mQuestRewardEffect, questRewardAnchor, (redeemableCount + numChestCanBeRedeemed) > 0, (redeemableCount+ numChestCanBeRedeemed).ToString());
    }
	#endregion
}
