/*
 * Shows the tutorial's tank picker as an additive scene. Start subscribes to the server's
 * confirmation, and TransitionIn fills the three GuideTankSlots from tanks. Clicking a slot fills
 * the radar, the description and up to three skill icons, and stores their abilities in abilitys
 * so the skill buttons can toggle a tooltip built by SetTips. OK sends the chosen slot index to
 * the server, and the reply advances LocalGuide and removes the view.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
using ValmeBex.UI.ViewSystem;

public class GuideChooseTank :  UISystem
{
    const int tankCount = 3;
    /// <summary>
    /// Tank kinds in slot order; curTank is an index into this array, not a kind.
    /// </summary>
    private short[] tanks = new short[3] { 11, 15, 8 };

    public GuideTankSlot[] tankSlot = new GuideTankSlot[tankCount];
    public TankRadarGraph radar;
    public UILabel feature;
    public UISprite[] skills = new UISprite[3];
    const int maxSkillNum = 3;
    public Transform tips;
    public Transform detailRoot;
    int curTank;
    float[] radarThresholds = new float[5] { 10, 10, 10, 10, 10 };
    public GameObject[] skillsGo = new GameObject[3];
    /// <summary>
    /// Indexed by icon position; SetTips reads the entry for the clicked button.
    /// </summary>
    AbilityBase[] abilitys = new AbilityBase[3];
    public GameObject skillTipsRoot;
    public UILabel skillTipsName;
    public UILabel skillTipsDesc;

    // 0 : 1号按钮
    // 1 :  2号按钮
    // 2 : 3号按钮
    public int lastTips;
    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.GuideChooseTank, OnChooseTankSuccess);

        TransitionIn();
    }

    public static void Show()
    {
        // Additive, so the current scene stays loaded underneath.
        SceneManager.LoadScene("GuideChooseTank", LoadSceneMode.Additive);
    }

    protected override void TransitionIn()
    {
        UIHider.Hide(UIHider.Layer.BottomBar, true);
        Bokeh.SetIn();

        for (int i = 0; i < tankCount; ++i)
        {
            tankSlot[i].SetData(i, tanks[i]);
            tankSlot[i].onItemClick = OnTankClick;
        }

        detailRoot.gameObject.SetActive(false);
        tips.gameObject.SetActive(true);
        skillTipsRoot.gameObject.SetActive(false);
        // -1 means no skill tooltip is open.
        lastTips = -1;
    }

    protected override void TransitionOut()
    {
        UIHider.Show(UIHider.Layer.BottomBar, true);
        Bokeh.Lift();

        GameObject.Destroy(gameObject);
    }

    void OnTankClick(GuideTankSlot tankSlot)
    {
        // The first click reveals the details and hides the hint; later clicks only refresh the
        // contents.
        if (!detailRoot.gameObject.activeSelf)
        {
            detailRoot.gameObject.SetActive(true);
        }

        if (tips.gameObject.activeSelf)
        {
            tips.gameObject.SetActive(false);
        }

        curTank = tankSlot.Index;
        float[] values = GameUtility.CalcTankDimensionValus(tanks[curTank]);
        radar.SetValue(values, radarThresholds);
        feature.text = Localization2.Get("tank_desc_" + tanks[curTank]);
        List<AbilityBase> abs = TankTable.GetAbilities(tanks[curTank]);
        int i;
        // i indexes both abs and the icons, so a skipped self-destruct leaves its icon unchanged:
        // [A, SELF_DESTRUCT, B] fills icons 0 and 2 only. Abilities past the third are dropped.
        for (i = 0; i < abs.Count; ++i)
        {
            // 特殊处理自爆技能
            if (abs[i].kind == AbilityKind.SELF_DESTRUCT)
            {
                continue;
            }

            if (i >= maxSkillNum)
                break;
            abilitys[i] = abs[i];
            // Variant 0 uses "ability_" plus the kind; variant 2 adds "_2".
            if (abs[i].variant == 0)
            {
                skills[i].spriteName = "ability_" + abs[i].kind;
            }
            else
            {
                skills[i].spriteName = "ability_" + abs[i].kind + "_" + abs[i].variant;
            }
            
        }

        List<MasteryTable.Data> owndMasterys = MasteryTable.GetOwnedMasteryList(tanks[curTank]);
        // Mastery skills fill from abs.Count on, self-destructs included: with two abilities at
        // most one lands in icon 2, and with three or more none do.
        int extraSKillNum = abs.Count;
        for (int j = 0; j < owndMasterys.Count; ++j)
        {
            if (owndMasterys[j].mSkillVisiable == 1 && extraSKillNum < maxSkillNum)
            {
                SkillTable.Data extraSkill = SkillTable.Get(owndMasterys[j].mSkillKind);
                AbilityBase extraAb = SkillTable.GetAbility(extraSkill.mAbility, extraSkill.mAbilityVariant);
                abilitys[extraSKillNum] = extraAb;
                if (extraAb.variant == 0)
                {
                    skills[extraSKillNum].spriteName = "ability_" + extraAb.kind;
                }
                else
                {
                    skills[extraSKillNum].spriteName = "ability_" + extraAb.kind + "_" + extraAb.variant;
                }

                ++extraSKillNum;
            }
        }

        skillTipsRoot.gameObject.SetActive(false);
        lastTips = -1;
    }

    public void OnSkill1Click()
    {
        // A second click on the open skill closes the tooltip; any other click switches it to this
        // skill.
        if (lastTips == 0)
        {
            skillTipsRoot.gameObject.SetActive(false);
            lastTips = -1;
            return ;
        }
        else
        {
            skillTipsRoot.gameObject.SetActive(true);
            SetTips(0);
            lastTips = 0;
        }
    }

    public void OnSkill2Click()
    {
        if (lastTips == 1)
        {
            skillTipsRoot.gameObject.SetActive(false);
            lastTips = -1;
            return;
        }
        else
        {
            skillTipsRoot.gameObject.SetActive(true);
            SetTips(1);
            lastTips = 1;
        }

    }

    public void OnSkill3Click()
    {
        if (lastTips == 2)
        {
            skillTipsRoot.gameObject.SetActive(false);
            lastTips = -1;
            return;
        }
        else
        {
            skillTipsRoot.gameObject.SetActive(true);
            SetTips(2);
            lastTips = 2;
        }
    }

    void SetTips(int index)
    {
        skillTipsName.text = abilitys[index].GetName();

        float minDamage;
        float maxDamage;
        float range;
        // The tank's damage range is truncated to ints for the description, so 12.9 becomes 12.
        AttributeHelp.Calc(AugmentType.Damage, tanks[curTank], null, 0, out minDamage, out maxDamage, out range, false, false, true, true, true);
        AbilityUpgrade up = new AbilityUpgrade(0);
        up.mMinDamage = (int)minDamage;
        up.mMaxDamage = (int)maxDamage;
        skillTipsDesc.text = GameUtility.TankAbilityDescString(tanks[curTank], abilitys[index].kind, up);
    }

    public void OnButtonOKClick()
    {
        // Sends the slot index (0 to 2), not the tank kind.
        ServerUtils.GuideChooseTank(curTank);
    }

    void OnChooseTankSuccess(BinaryReader br)
    {
        // The guide advances only after the server confirms.
        LocalGuide.Instance.MoveNextStep();
        Remove();
    }

}
