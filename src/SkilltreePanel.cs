/*
 * Presents the skill tree in an additively loaded "Skilltree" scene. The scene has a list of grade
 * sections with skill tiles, a researching bar for the single running research, and a details pane
 * for the selected skill. Start builds the list, fills the researching bar and subscribes to skill
 * tree updates. Each update, and the end of a countdown, runs RefreshAll, which redraws the
 * details, every tile, every section and the bar. Buttons send research, upgrade, instant-finish
 * and cancel requests through ServerUtils, and the view changes only when the update event
 * arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SkilltreePanel : UISystem
{
    /* DIRECTOR */
    static private SkilltreePanel mInstance = null;

    [Header("hiders")]
    public Transform maskRoot;
    public Transform titleBarRoot;
    public Transform researchingRoot;
    public Transform listRoot;
    public Transform detailsRoot;

    [Header("researching")]
    public UILabel researching;
    public UILabel researchCountdown;
    public UIProgressBar researchProgress;
    public UIButton2 detailButton;

    [Header("details")]
    public UILabel detailName;
    public UISprite detailIcon;
    public UILabel detailApplicable;
    public UILabel detailSkillDesc;

    public Transform detailRequirementSection;    // 到达玩家等级10级
    public UILabel detailRequirement0;
    public UILabel detailRequirement1;    // 上一套组件组研发完毕

    public Transform detailResearchableSection;
    public UILabel detailResearchableDuration;

    public Transform detailUpgradeableSection;
    public UILabel detailUpgradeableDuration;

    public Transform detailMaxLevelSection;  // 研究到头了

    public Transform detailResearchingSection;
    public UILabel detailResearchingCountdown;
    public UIButton2 detailResearchingInstant;
    public UILabel detailResearchingInstantPrice;

    [Header("list")]
    public UIGrid sectionGrid;
    public GameObject sectionTemplate;
    public GameObject itemTemplate;

    [Header("upgrade")]
    public SkilltreeUpgradeDetail upgradeDetail;

    /* DATA */
    private List<SkilltreeSection> mSections = new List<SkilltreeSection>();
    private List<SkilltreeItem> mItems = new List<SkilltreeItem>();

    /// <summary>
    /// Set through SetHandbookFlag and passed inverted as the last argument of SkilltreeResearch.
    /// OnSkilltreeUpdate resets it to false.
    /// </summary>
    private bool mInHandbook = false;

    /// <summary>
    /// The kind that the researching bar and countdown follow, reloaded by RefreshResearching.
    /// </summary>
    private short mCurrentResearchKind;
    private SkilltreeTable.Data mCurrentResearchData;

    private long mCurrentUnlockTime;

    private float mCurrentUnlockTimer;
    private float mCurrentUnlockDuration;

    /// <summary>
    /// The kind shown in the details pane. It stays 0 until the first ShowDetails call, which lets
    /// ShowDetails open the pane and move the list only once.
    /// </summary>
    private short mDetailKind;

    private bool mCountingdown;

    private float mRefreshTimer;

    /// <summary>
    /// Starts above the 0.5 threshold in UpdateResearchCheckin, so the check already runs on the
    /// first frame.
    /// </summary>
    private float mCheckTimer = 10.0f;

    /* PROPERTY */
    override public bool CheckHandbook
    {
        get { return true; }
    }

    static public SkilltreePanel Instance
    {
        get { return mInstance; }
    }
    // ----------

    /* ENGINE */
    void Awake()
    {
        // Assigned in Awake, so Instance is usable as soon as the loaded scene wakes, before Start
        // builds the list.
        mInstance = this;
    }

    void Start()
    {
        // ++ TRANSITION ++
        TransitionIn();
        // ------

        SetupList();
        RefreshResearching();

        // Subscribed after SetupList, because the handler refreshes every tile and section.
        Events.Subscribe<short>(EventEnum.SkilltreeUpdate, OnSkilltreeUpdate);
    }

    void Update()
    {
        // The check-in poll runs whether or not a countdown is active.
        UpdateResearchCheckin();

        if (!mCountingdown)
        {
            return;
        }

        // The bar moves with real frame time, while the text and the end check update only twice a
        // second.
        mCurrentUnlockTimer += RealTime.deltaTime;
        researchProgress.value = mCurrentUnlockTimer / mCurrentUnlockDuration;

        mRefreshTimer += Time.deltaTime;

        if (0.5f > mRefreshTimer)
        {
            return;
        }

        mRefreshTimer = 0.0f;

        long diff = mCurrentUnlockTime - Timer.sysTime - 1; // 可能有毫秒差别造成不同步，可以比服务器晚1秒
        if (diff > 0)
        {
            researchCountdown.text = GameUtility.BoldItalic(GameUtility.TimeStringWithColon(diff));

            // The details pane mirrors the countdown only while it shows the skill being
            // researched.
            if (mDetailKind == mCurrentResearchKind)
            {
                DataStructure.SkillTree researchData = LocalSkilltree.GetSkill(mDetailKind);
                if (researchData != null)
                {
                    detailResearchingCountdown.text = researchCountdown.text;

                    // The price scales with remaining time over 3600 and rounds up. For example,
                    // with mInstantCostDiamond 60 and 90 remaining, 60 * 90 / 3600 = 1.5 becomes
                    // 2.
                    int cost = Mathf.CeilToInt(mCurrentResearchData.mInstantCostDiamond * (float)diff / 3600.0f);
                    // Finishing kind 1 at level 1 always costs nothing.
                    if (researchData.mKind == 1 && researchData.mLevel == 1)
                    {
                        cost = 0;
                    }

                    detailResearchingInstantPrice.text = GameUtility.BoldItalic(":diamond" + cost.ToString());
                }
            }
        }
        else
        {
            // RefreshAll reloads the researching state, which restarts the countdown if the local
            // data still reports a running research.
            mCountingdown = false;
            RefreshAll();
        }
    }

    private void UpdateResearchCheckin()
    {
        mCheckTimer += Time.deltaTime;
        if (0.5f > mCheckTimer)
        {
            return;
        }

        short recentResearched = LocalSkilltree.GetRecentResearched();
        // A non-zero kind is checked in with the server and announced; 0 means there is nothing to
        // report.
        if (recentResearched != 0)
        {
            SkilltreeTable.Data skilltreeData = SkilltreeTable.Get(recentResearched);
            DataStructure.SkillTree skillTreeData = LocalSkilltree.GetSkill(recentResearched);

            // Zeroing the local unlock time makes tiles and details treat the skill as finished.
            skillTreeData.mUnlockTime = 0;

            ServerUtils.SkilltreeResearchCheckin(recentResearched);

            Notification.Show(string.Format(Localization2.GetBold("skilltree_notification"),
                Localization2.Get(skilltreeData.mNameKey), skillTreeData.mLevel), 2);
        }

    }

    void OnDestroy()
    {
        // free skill table cache for next user not, because battle is in the same scene.
        SkillTable.ClearAbilities();

        // Unloads the additive scene that Show loaded.
        SceneManager.UnloadSceneAsync("Skilltree");
    }
    // ----------

    /* LISTENER */
    void OnSkilltreeUpdate(short kind)
    {
        long unlockTime = LocalSkilltree.SkillUnlockTime(kind);
        // The research sound plays when the updated skill has a positive unlock time.
        if (unlockTime > 0)
        {
            SoundEffect.Play(SfxLibrary.Get("research"));
        }

        RefreshAll();

        if (mInHandbook)
        {
            SetHandbookFlag(false);
        }
    }
    // ----------

    /* EVENT */
    public void OnButtonBack()
    {
        Remove();
    }

    public void OnItemClick()
    {
        // UIButton2.current is the tile button that fired this click; SetupList attaches this
        // handler to every tile.
        SkilltreeItem item = UIButton2.current.GetComponent<SkilltreeItem>();
        if (item != null)
        {
            ShowDetails(item.data);
        }
    }

    public void OnButtonResearch()
    {
        // Only one research may run at a time, so a positive current kind blocks starting another.
        if (LocalSkilltree.GetCurrentResearching() > 0)
        {
            Notification.Show(Localization2.Get("skilltree_research_limit"), 1);
        }
        else
        {
            SkilltreeTable.Data data = SkilltreeTable.Get(mDetailKind);
            if (data != null)
            {
                string message = string.Format(Localization2.Get("skilltree_research_confirm"), Localization2.Get(data.mNameKey));

                // New research always starts at level 1. The panel refreshes later through
                // OnSkilltreeUpdate.
                ServerUtils.SkilltreeResearch(data.mKind, 1, message, !mInHandbook);
            }
        }
    }

    public void OnButtonUpgradeDetail()
    {
        if (LocalSkilltree.GetCurrentResearching() > 0)
        {
            Notification.Show(Localization2.Get("skilltree_research_limit"), 1);
        }
        else
        {
            // The same one-research limit applies before the upgrade dialog opens; its confirm
            // button leads to OnButtonUpgrade.
            upgradeDetail.Show(mDetailKind);
        }   
    }

    public void OnButtonUpgrade()
    {
        SkilltreeTable.Data data = SkilltreeTable.Get(mDetailKind);
        DataStructure.SkillTree researchData = LocalSkilltree.GetSkill(mDetailKind);
        string message = string.Format(Localization2.Get("skilltree_upgrade_confirm"), Localization2.Get(data.mNameKey));

        // Requests the level after the current one; for example, level 3 asks for 4.
        ServerUtils.SkilltreeResearch(data.mKind, (short)(researchData.mLevel + 1), message, true);

        upgradeDetail.Hide();
    }

    public void OnButtonFinishNow()
    {
        SkilltreeTable.Data data = SkilltreeTable.Get(mDetailKind);
        DataStructure.SkillTree researchData = LocalSkilltree.GetSkill(mDetailKind);
        if (data != null && researchData != null)
        {
            long remainTime = mCurrentUnlockTime - Timer.sysTime;
            // Uses the same formula and kind 1 level 1 exemption as the price shown in Update.
            int cost = Mathf.CeilToInt(mCurrentResearchData.mInstantCostDiamond * (float)remainTime / 3600.0f);
            
            if (researchData.mKind == 1 && researchData.mLevel == 1)
            {
                cost = 0;
            }

            Price price = new Price(Currency.Diamond, cost);
            // Affordability is checked locally, and an unaffordable request shows a notice instead
            // of being sent.
            if (!price.Affordable())
            {
                Notification.Show(price.UnaffordableString(), 1);
            }
            else
            {
                string message = string.Format(Localization2.Get("skilltree_instant_confirm"), Localization2.Get(data.mNameKey));

                ServerUtils.SkilltreeInstantResearch(data.mKind, researchData.mLevel, message);
            }
        }
    }

    public void OnButtonCancelResearch()
    {
        SkilltreeTable.Data data = SkilltreeTable.Get(mDetailKind);
        DataStructure.SkillTree researchData = LocalSkilltree.GetSkill(mDetailKind);
        // A cancel is sent only while the skill's unlock time is still in the future.
        if (data != null && researchData != null && researchData.mUnlockTime > Timer.sysTime)
        {
            string message = string.Format(Localization2.Get("skilltree_cancel_confirm"), Localization2.Get(data.mNameKey));

            ServerUtils.SkilltreeResearchCancel(data.mKind, researchData.mLevel, message);
        }
    }

    public void OnButtonDetails()
    {
        // Opens the details pane on the skill currently being researched.
        ShowDetails(SkilltreeTable.Get(mCurrentResearchKind));
    }
    // ----------

    /* NGUI */
    void RefreshAll()
    {
        // The details pane is redrawn only after it has been opened once.
        if (mDetailKind > 0)
        {
            ShowDetails(SkilltreeTable.Get(mDetailKind));
        }

        foreach (SkilltreeItem item in mItems)
        {
            item.Refresh();
        }

        foreach (SkilltreeSection section in mSections)
        {
            section.Refresh();
        }

        RefreshResearching();
    }

    void RefreshResearching()
    {
        mCurrentResearchKind = LocalSkilltree.GetCurrentResearching();

        mCurrentResearchData = SkilltreeTable.Get(mCurrentResearchKind);
        // When the table has no entry for the returned kind, the else branch clears the bar and
        // hides the details button.
        if (mCurrentResearchData != null)
        {
            mCountingdown = true;

            mCurrentUnlockTime = LocalSkilltree.SkillUnlockTime(mCurrentResearchKind);
            
            researching.text = Localization2.GetBold(mCurrentResearchData.mNameKey);

            long diff = mCurrentUnlockTime - Timer.sysTime - 1;  // 可能有1毫秒的差异
            if (diff > 0)
            {
                DataStructure.SkillTree researchData = LocalSkilltree.GetSkill(mCurrentResearchKind);
                if (researchData != null)
                {
                    // Duration of the level being researched, read at index level - 1.
                    mCurrentUnlockDuration = mCurrentResearchData.mResearchDuration[researchData.mLevel - 1];
                }

                // Elapsed time is duration minus remaining. For example, a duration of 3600 with
                // 900 left starts the bar at 0.75.
                mCurrentUnlockTimer = mCurrentUnlockDuration - diff;

                researchCountdown.text = GameUtility.BoldItalic(GameUtility.TimeStringWithColon(diff));
                researchProgress.value = mCurrentUnlockTimer / mCurrentUnlockDuration;
            }

            detailButton.gameObject.SetActive(true);
        }
        else
        {
            mCountingdown = false;

            mCurrentUnlockTime = 0;

            researching.text = Localization2.GetBold("skilltree_researching_none");
            researchCountdown.text = string.Empty;
            researchProgress.value = 0.0f;

            detailButton.gameObject.SetActive(false);
        }
    }

    void SetupList()
    {
        // dynamically allocate sections and items

        foreach (SkilltreeTable.Data data in SkilltreeTable.GetAll().Values)
        {
            // Sections are created on demand up to the entry's grade, so entries may arrive in any
            // grade order. A grade 3 entry seen first creates sections 1 to 3.
            if (mSections.Count < data.mGrade)
            {
                for (int i = mSections.Count; i < data.mGrade; i++)
                {
                    GameObject instance = Instantiate<GameObject>(sectionTemplate);
                    // Objects are named with the zero-based index i, while Setup receives the
                    // one-based grade i + 1.
                    instance.name = typeof(SkilltreeSection).Name + i;

                    SkilltreeSection section = instance.GetComponent<SkilltreeSection>();
                    section.Setup((short)(i + 1));
                    section.Refresh();

                    instance.transform.SetParent(sectionGrid.transform, false);
                    mSections.Add(section);
                }
            }

            // Grades are one-based, so grade g lives at index g - 1.
            SkilltreeSection parent = mSections[data.mGrade - 1];

            GameObject itemInstance = Instantiate(itemTemplate);
            itemInstance.name = typeof(SkilltreeItem).Name + data.mKind;

            SkilltreeItem item = itemInstance.GetComponent<SkilltreeItem>();
            item.Setup(data.mKind);
            item.Refresh();

            item.transform.SetParent(parent.skillGrid.transform, false);
            item.GetComponent<UIButton2>().onClick.Add(new EventDelegate(OnItemClick));

            mItems.Add(item);
        }

        // Grids are laid out once, after all tiles and sections have been added.
        foreach (SkilltreeSection section in mSections)
        {
            section.skillGrid.Reposition();
        }

        sectionGrid.Reposition();
    }

    void ShowDetails(SkilltreeTable.Data data)
    {
        // The first opening shows the details pane and springs the list to x = -300. Oscillation
        // is disabled so the list stays at its new position.
        if (mDetailKind == 0)
        {
            UIHider.Show(detailsRoot, false);

            OscillatePosition listOsci = listRoot.GetComponent<OscillatePosition>();
            if (listOsci)
            {
                listOsci.enabled = false;
            }
            Vector3 listPos = listRoot.localPosition;
            listPos.x = -300.0f;
            SpringPosition.Begin(listRoot.gameObject, listPos, 10.0f);
        }

        mDetailKind = data.mKind;

        SkillTable.Data skillData = SkillTable.Get(data.mSkillKind);

        string applicable;
        // A class of 100 shows the "all" text; any other value builds a key such as tank_class_2
        // for class 2.
        if (data.mApplicableClass != 100)
        {
            applicable = Localization2.Get(string.Format("tank_class_{0}", data.mApplicableClass));
        }
        else
        {
            applicable = Localization2.Get("all");
        }

        detailApplicable.text = string.Format(Localization2.GetBold("skilltree_applicable"), applicable);

        ABM.Bind("ui/icon/skilltree", "SkilltreeAtlas", data.mIconKey, detailIcon);

        DataStructure.SkillTree researchData = LocalSkilltree.GetSkill(data.mKind);

        if (researchData == null)
        {
            detailName.text = string.Format(Localization2.GetBold("skilltree_name_with_level"), Localization2.Get(data.mNameKey), 1);
            detailSkillDesc.text = GameUtility.GetPassiveSkillDesc(skillData, 1, 0);
        }
        else
        {
            detailName.text = string.Format(Localization2.GetBold("skilltree_name_with_level"), Localization2.Get(data.mNameKey), researchData.mLevel);
            // While a level is being researched, the previous level is described with a last
            // argument of 1. Level 1 has no previous level, so it is described as itself with 0.
            if (researchData.mUnlockTime > Timer.sysTime)
            {
                if (1 == researchData.mLevel)
                {
                    detailSkillDesc.text = GameUtility.GetPassiveSkillDesc(skillData, researchData.mLevel, 0);
                }
                else
                {
                    detailSkillDesc.text = GameUtility.GetPassiveSkillDesc(skillData, (short)(researchData.mLevel - 1), 1);
                }
            }
            else
            {
                detailSkillDesc.text = GameUtility.GetPassiveSkillDesc(skillData, researchData.mLevel, 0);
            }
        }

        // All five sections are hidden first, then exactly one is shown, chosen in this order:
        // locked, researchable, researching, upgradeable, max level.
        detailRequirementSection.gameObject.SetActive(false);
        detailResearchableSection.gameObject.SetActive(false);
        detailUpgradeableSection.gameObject.SetActive(false);
        detailMaxLevelSection.gameObject.SetActive(false);
        detailResearchingSection.gameObject.SetActive(false);

        if (researchData == null)
        {
            if (LocalSkilltree.PrerequisiteCheck(data.mGrade))
            {
                detailResearchableSection.gameObject.SetActive(true);
                detailResearchableDuration.text = GameUtility.BoldItalic(GameUtility.TimeStringWithColon(data.mResearchDuration[0]));
            }
            else
            {
                detailRequirementSection.gameObject.SetActive(true);

                // Grade g reads the player level requirement at index g - 1.
                short playerLevelRequired = Defines.SkilltreeUnlockUserLevelRequirement[data.mGrade - 1];

                detailRequirement0.text = string.Format(Localization2.GetBold("skilltree_requirement_0"), playerLevelRequired.ToString());
                // Filled with the constant 2 and the previous grade; for example, grade 3 gives 2
                // and 2.
                detailRequirement1.text = string.Format(Localization2.GetBold("skilltree_requirement_1"), 2.ToString(), (data.mGrade - 1).ToString());
            }
        }
        else if (researchData.mUnlockTime > Timer.sysTime)
        {
            detailResearchingSection.gameObject.SetActive(true);

            long diff = researchData.mUnlockTime - Timer.sysTime;
            detailResearchingCountdown.text = GameUtility.BoldItalic(GameUtility.TimeStringWithColon(diff));

            // Same hourly formula as in Update, which rewrites this price twice a second while the
            // skill counts down.
            int cost = Mathf.CeilToInt(data.mInstantCostDiamond * (float)diff / 3600.0f);
            detailResearchingInstantPrice.text = GameUtility.BoldItalic(":diamond" + cost.ToString());
        }
        else if (researchData.mLevel < 10 && data.mResearchDuration[researchData.mLevel+0] != 0)
        {
            detailUpgradeableSection.gameObject.SetActive(true);
            detailUpgradeableDuration.text = GameUtility.BoldItalic(GameUtility.TimeStringWithColon(data.mResearchDuration[researchData.mLevel]));
        }
        else
        {
            detailMaxLevelSection.gameObject.SetActive(true);
        }
    }
    // ----------

    // ---- CLIPPING PANEL RENDERING LAYER ----
    /* TRANSITION */
    override protected void TransitionIn()
    {
        // TransitionOut reverses both of these steps: it shows the bottom bar and lifts Bokeh.
        UIHider.Hide(UIHider.Layer.BottomBar, true);
        Bokeh.SetIn();

        // Each root is hidden immediately and then shown, so it animates in from the hidden state.
        // The details root stays hidden until ShowDetails.
        UIHider.HideImmediately(titleBarRoot, false);
        UIHider.HideImmediately(researchingRoot, false);
        UIHider.HideImmediately(listRoot, false);
        UIHider.HideImmediately(detailsRoot, false);
        UIHider.HideImmediately(maskRoot, false);

        UIHider.Show(titleBarRoot, false);
        UIHider.Show(researchingRoot, false);
        UIHider.Show(listRoot, false);
        UIHider.Show(maskRoot, false);

        upgradeDetail.Hide();
    }

    override protected void TransitionOut()
    {
        UIHider.Hide(titleBarRoot);
        UIHider.Hide(researchingRoot);
        UIHider.Hide(listRoot);
        UIHider.Hide(detailsRoot);
        UIHider.Hide(maskRoot);

        UIHider.Show(UIHider.Layer.BottomBar, true);
        Bokeh.Lift();

        // The 0.3 second delay leaves the hide calls running before OnDestroy unloads the scene.
        Destroy(gameObject, 0.3f);
    }

    static public void Show()   // used to call from other class only, because I can't pass in bool parameter in inspector.
    {
		// Additive loading keeps the current scene; the panel's Awake then sets Instance.
		SceneManager.LoadScene("Skilltree", LoadSceneMode.Additive);
    }

    public void SetHandbookFlag(bool inHandbook)
    {
        // Read by OnButtonResearch and reset by OnSkilltreeUpdate.
        mInHandbook = inHandbook;
    }
    // ----------

}
