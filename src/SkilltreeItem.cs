/*
 * Drives one skill tile. Setup binds the icon for a skill tree table entry and hides every state
 * marker. Refresh picks which marker to show from the player's local research record. While a
 * research runs, Update advances the progress bar every frame and, twice a second, compares the
 * unlock time with Timer.sysTime, calling Refresh once it has passed.
 */
using UnityEngine;

public class SkilltreeItem : MonoBehaviour
{

    public UILabel skillName;
    public UISprite icon;
    public UIWidget mask;

    public Transform researchable;
    public Transform upgradeable;

    public Transform researching;
    public UIProgressBar researchingProgress;

    public Transform unlocked;

    /* DATA */
    private long mUnlockTime;
    /// <summary>
    /// Set by Setup; Refresh and the data property read it.
    /// </summary>
    private SkilltreeTable.Data mData;
    private float mRefreshTimer;

    private bool mCountingdown;
    private float mUnlockTimer;
    private float mUnlockDuration;

    public SkilltreeTable.Data data
    {
        get { return mData; }
    }

    /* UNITY */
    void Update()
    {
        if (!mCountingdown)
        {
            return;
        }

        // Progress advances with real frame time between the half-second unlock-time checks. For
        // example, a duration of 600 with 150 elapsed gives 0.25.
        mUnlockTimer += RealTime.deltaTime;
        researchingProgress.value = mUnlockTimer / mUnlockDuration;

        mRefreshTimer += Time.deltaTime;

        if (0.5f > mRefreshTimer)
        {
            return;
        }

        mRefreshTimer = 0.0f;

        long diff = mUnlockTime - Timer.sysTime;
        // Once the unlock time is reached, Refresh clears mCountingdown and shows the finished
        // state.
        if (diff <= 0)
        {
            Refresh();
        }
    }
    /* FUNC */
    public void Setup(short kind)
    {
        researchable.gameObject.SetActive(false);
        upgradeable.gameObject.SetActive(false);
        researching.gameObject.SetActive(false);
        unlocked.gameObject.SetActive(false);
        mask.gameObject.SetActive(false);

        mData = SkilltreeTable.Get(kind);
        if (mData != null)
        {
            ABM.Bind("ui/icon/skilltree", "SkilltreeAtlas", mData.mIconKey, icon);
        }
    }

    public void Refresh()
    {
        researchable.gameObject.SetActive(false);
        upgradeable.gameObject.SetActive(false);
        researching.gameObject.SetActive(false);
        unlocked.gameObject.SetActive(false);
        mask.gameObject.SetActive(false);

        mCountingdown = false;

        // No record means the skill was never researched, so the tile is either researchable or
        // masked by the grade prerequisite.
        DataStructure.SkillTree researchData = LocalSkilltree.GetSkill(mData.mKind);
        if (researchData == null)
        {
            skillName.text = Localization2.GetBold(mData.mNameKey);
            if (LocalSkilltree.PrerequisiteCheck(mData.mGrade))
            {
                researchable.gameObject.SetActive(true);
            }
            else
            {
                mask.gameObject.SetActive(true);
            }
        }
        else
        {
            
                skillName.text = string.Format(Localization2.GetBold("skilltree_name_with_level"), Localization2.GetBold(mData.mNameKey), researchData.mLevel);
                if (researchData.mUnlockTime > Timer.sysTime)
                {
                    mCountingdown = true;
                    mUnlockTime = researchData.mUnlockTime;
                    // Durations are stored per level; index level - 1 is the level now being
                    // researched.
                    mUnlockDuration = mData.mResearchDuration[researchData.mLevel - 1];

                    researching.gameObject.SetActive(true);
                    // Elapsed time is rebuilt from the remaining time. For example, a duration of
                    // 600 with 200 remaining gives a timer of 400 and progress of about 0.67.
                    mUnlockTimer = mUnlockDuration - (mUnlockTime - Timer.sysTime);
                    researchingProgress.value = mUnlockTimer / mUnlockDuration;
                }
                else
                {
                    // Index mLevel holds the next level's duration, so level 10 or a zero entry
                    // shows the unlocked marker instead of upgradeable.
                    if (researchData.mLevel < 10 && mData.mResearchDuration[researchData.mLevel + 0] != 0)
                    {
                        upgradeable.gameObject.SetActive(true);
                    }
                    else
                    {
                        unlocked.gameObject.SetActive(true);
                    }
                }
            
        }

    }
    // ----------

}
