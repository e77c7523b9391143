/*
 * Draws one battle crew slot. SetCrew with -1 shows an empty add slot, plus a notice when some
 * owned crew is missing from LocalPlayer.crew. Any other id looks the crew up and shows its
 * augmentations, name and rating sprites, either in a full selected style or in a grey unselected
 * style scaled to 95%. A click raises SelectCrew with the crew, or ShowCrewList with the slot
 * index when the slot is empty.
 */
using UnityEngine;

public class CrewTeamMember : MonoBehaviour
{
    public UISprite BgSprite;
    public UIWidget widgetRoot;

    public UITexture CrewLongTexture;
    public UILabel nameLabel;
    public GameObject crewArrow;
    public UILabel[] crewSkillTexts;
    /// <summary>
    /// The crew shown, or null for an empty slot; OnCrewClick branches on this.
    /// </summary>
    public Instance.Crew selfData;
    public UISprite crewNameBgSprite;
    public GameObject NoticeSprite;


    /// <summary>
    /// Slot position given to SetCrew, and sent with ShowCrewList when the slot is empty.
    /// </summary>
    int selfIndex = -1;
    // Use this for initialization
    void Start()
    {

    }

    public void SetCrew(short crewid, int index, bool bSelected)
    {
        selfIndex = index;
        if (crewid == -1)
        {
            selfData = null;
            BgSprite.spriteName = "crew_inbattleAddBg";
            BgSprite.color = new Color(1, 1, 1, 1);
            CrewLongTexture.mainTexture = null;

            nameLabel.text = string.Empty;
            crewNameBgSprite.spriteName = string.Empty;
            for (int i = 0; i < crewSkillTexts.Length; i++)
            {
                crewSkillTexts[i].text = string.Empty;
            }
            crewArrow.SetActive(false);

            // The notice shows if any owned crew matches no entry of LocalPlayer.crew by mID, and
            // null entries there are skipped. With 4 crew owned and 3 assigned, one is left over
            // and the notice shows.
            bool bNotice = false;
            var crewList = LocalInventory.GetListOf<Instance.Crew>();
            for (int i = 0; i < crewList.Count; i++)
            {

                bool bExist = false;
                for (int j = 0; j < LocalPlayer.crew.Length; j++)
                {
                    if (LocalPlayer.crew[j] != null && LocalPlayer.crew[j].mID == crewList[i].mID)
                    {
                        bExist = true;
                    }

                }
                if (!bExist)
                {
                    bNotice = true;
                }
            }
            NoticeSprite.SetActive(bNotice);
        }
        else
        {
            NoticeSprite.SetActive(false);
            selfData = LocalInventory.Get<Instance.Crew>(crewid);
            // All labels are cleared first, so a crew with fewer augmentations than labels leaves
            // the rest empty. The loop needs at least as many labels as the crew has
            // augmentations.
            for (int i = 0; i < crewSkillTexts.Length; i++)
            {
                crewSkillTexts[i].text = string.Empty;
            }
            for (int i = 0; i < selfData.data.mAugmentations.Count; i++)
            {
                // The value is base plus (level - 1) times delta as a positive percent: base 0.1
                // and delta 0.02 at level 4 give 0.16, shown as "16.0%". Unselected text adds a
                // grey color tag.
                if (bSelected)
                    crewSkillTexts[i].text = "[b][i]" + GameUtility.AugmentTypeToString(selfData.data.mAugmentations[i].mType) + "+" + Mathf.Abs(selfData.data.mAugmentations[i].mBaseData + (selfData.mLevel - 1) * selfData.data.mAugmentations[i].mDeltaData).ToString("0.0%");
                else
                    crewSkillTexts[i].text = "[b][i][9B9A98FF]" + GameUtility.AugmentTypeToString(selfData.data.mAugmentations[i].mType) + "+" + Mathf.Abs(selfData.data.mAugmentations[i].mBaseData + (selfData.mLevel - 1) * selfData.data.mAugmentations[i].mDeltaData).ToString("0.0%");

            }
            // Selected means a white name, the arrow, an opaque portrait, one shared name
            // background and a rating background. Unselected means a grey name, no arrow, a
            // portrait at 60% alpha, and name and large backgrounds chosen by rating. Ratings
            // outside 1 to 5 keep the previous sprites.
            if (bSelected)
            {
                nameLabel.text = GameUtility.BoldItalic(GameUtility.GetCrewName(selfData.data.mKind,false));
                crewArrow.SetActive(true);
                CrewLongTexture.color = Color.white;
                switch (selfData.data.mRating)
                {
                    case 1:
                        crewNameBgSprite.spriteName = "crew_InBattleNameBgSelected";
                        BgSprite.spriteName = "crew_InBattleBgWhite";
                        break;
                    case 2:
                        crewNameBgSprite.spriteName = "crew_InBattleNameBgSelected";
                        BgSprite.spriteName = "crew_InBattleBgGreen";
                        break;
                    case 3:
                        crewNameBgSprite.spriteName = "crew_InBattleNameBgSelected";
                        BgSprite.spriteName = "crew_InBattleBgBlue";
                        break;
                    case 4:
                        crewNameBgSprite.spriteName = "crew_InBattleNameBgSelected";
                        BgSprite.spriteName = "crew_InBattleBgPurpe";
                        break;
                    case 5:
                        crewNameBgSprite.spriteName = "crew_InBattleNameBgSelected";
                        BgSprite.spriteName = "crew_InBattleBgOrange";
                        break;
                }
            }
            else
            {
                nameLabel.text = "[9B9A98FF]"+GameUtility.BoldItalic(GameUtility.GetCrewName(selfData.data.mKind, false));
                crewArrow.SetActive(false);
                CrewLongTexture.color = new Color(1, 1, 1, 0.6f);
                switch (selfData.data.mRating)
                {
                    case 1:
                        crewNameBgSprite.spriteName = "crew_InBattleNameBgWhite";
                        BgSprite.spriteName = "crew_InBattleBigBgWhite";
                        break;
                    case 2:
                        crewNameBgSprite.spriteName = "crew_InBattleNameBgGreen";
                        BgSprite.spriteName = "crew_InBattleBigBgGreen";
                        break;
                    case 3:
                        crewNameBgSprite.spriteName = "crew_InBattleNameBgBlue";
                        BgSprite.spriteName = "crew_InBattleBigBgBlue";
                        break;
                    case 4:
                        crewNameBgSprite.spriteName = "crew_InBattleNameBgPurpe";
                        BgSprite.spriteName = "crew_InBattleBigBgPurpe";
                        break;
                    case 5:
                        crewNameBgSprite.spriteName = "crew_InBattleNameBgOrange";
                        BgSprite.spriteName = "crew_InBattleBigBgOrange";
                        break;
                }


            }
        }
        // This scale applies to empty and filled slots alike: full size when selected, 0.95
        // otherwise.
        if (bSelected)
        {
            widgetRoot.transform.localScale = Vector3.one;
        }
        else
        {
            widgetRoot.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        }
    }

    /// <summary>
    /// A filled slot selects its crew, and an empty slot asks for the crew list with this slot's
    /// index.
    /// </summary>
    public void OnCrewClick()
    {
        if (selfData != null)
        {
            Events.Invoke<Instance.Crew>(EventEnum.SelectCrew, selfData);
        }
        else
        {
            Events.Invoke<int>(EventEnum.ShowCrewList,selfIndex);
        }   
    }
}
