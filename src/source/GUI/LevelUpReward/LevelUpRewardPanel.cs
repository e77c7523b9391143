/*
 * Level-up reward screen, loaded as an additive scene. Start fills in the level and description
 * and adds one grid item for each reward of the current level. TransitionOut destroys the object
 * after 0.5 seconds, and OnDestroy unloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelUpRewardPanel : UISystem
{
    public GameObject pItem;
    public UIGrid pGrid;
    public UILabel pTitleLvNumLabel;
    public UILabel pDescribe;
    protected override void TransitionIn()
    {
    }

    protected override void TransitionOut()
    {
        GameObject.Destroy(this.gameObject, 0.5f);
    }

    public static void Show()
    {
        SceneManager.LoadScene("LevelUpReward", LoadSceneMode.Additive);
    }

    void Start()
    {
        pTitleLvNumLabel.text = LocalAccount.Data.mLevel.ToString();
        this.pDescribe.text = string.Format(Localization2.Get("levelupreward_describe"), string.Format(Localization2.Get("developguide_tabname_0"),new object[0]));


        UserUpgradeTable.Data config = UserUpgradeTable.Get(LocalAccount.Data.mLevel);
        foreach (DataStructure.Reward item in config.mRewards)
        {
            GameObject gameObject = GameObject.Instantiate(this.pItem);
            LvUpRewardItem lvUpRewardItem = gameObject.GetComponent<LvUpRewardItem>();
            lvUpRewardItem.Setup(Localization2.Get("developguide_lvreward"), item);
            gameObject.transform.SetParent(this.pGrid.transform, false);
            // Each item is parented without keeping its world position, then scaled to 1.2.
            gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        // Lays out all the added items in one pass once every reward has been added.
        this.pGrid.Reposition();
    }
    void OnDestroy()
    {
        SceneManager.UnloadSceneAsync("LevelUpReward");
    }
    public void OnButtonContinueClicked()
    {
        this.Remove();
    }
}
