/*
 * Popup for an incoming platoon invitation. Show stores the inviter id and mode in static fields,
 * then reuses the live instance or loads the scene additively. Start records the instance and runs
 * TransitionIn, which fills the mode text and the inviter's name, head icon and ladder rank from
 * the account cache. OK and Cancel send reply 0 or 1 and remove the popup, and OnDestroy clears
 * the instance and unloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InviteNotification : UISystem
{
    static InviteNotification mInstance;

    public UILabel content;
    public Transform window;
    public GameObject buttonOK;
    public GameObject buttonCancel;
    //手机上新加的显示英雄和梯队的界面
    public UISprite HeroIcon;
    public UILabel HeroName;
    public UISprite LadderIcon;
    public UILabel LadderName;

    static int mInviterID;
    static short mInviterMode;
    float mShowTime;

    void Start()
    {
        mInstance = this;
        TransitionIn();
    }

    void OnDestroy()
    {
        mInstance = null;
        SceneManager.UnloadSceneAsync("InviteNotification");
    }

    void Update()
    {
    }

    protected override void TransitionIn()
    {
        mShowTime = Time.time;

        string inviterName = string.Empty;

        var brief = AccountCache.RetrieveBrief(mInviterID);

        if (brief != null) inviterName = brief.mName;

        // Only modes 0 and 1 have text; any other mode leaves the previous content.
        switch (mInviterMode)
        {
            case 0: content.text = Localization2.Get("mode_0"); break;
            case 1: content.text = Localization2.Get("mode_1"); break;
        }

        HeroName.text = inviterName;

        // Without a cached brief, the name stays empty and both icons keep their earlier sprites.
        if (brief == null) return;

        HeroIcon.spriteName = brief.mHeadIcon.ToString();

        LadderTable.Data pointTable = LadderTable.GetWithPoints(brief.mPoint, brief.mRoundDown);

        // Grand players show one segment and level higher; segment 3 becomes 'segment_4'.
        LadderIcon.spriteName = "segment_" + (brief.mGrand ? pointTable.mSegment + 1 : pointTable.mSegment);
        LadderName.text = Localization2.GetBold("ladder_" + (brief.mGrand ? pointTable.mLevel + 1 : pointTable.mLevel));
    }

    protected override void TransitionOut()
    {
        DestroyImmediate(gameObject);
        mInstance = null;
    }

    public void OnButtonOK()
    {
        ServerUtils.PlatoonInviteReply(0);
        Hide();
    }

    public void OnButtonCancel()
    {
        ServerUtils.PlatoonInviteReply(1);
        Hide();
    }

    public static void Show(int inviterID, short mode)
    {
        mInviterID = inviterID;
        mInviterMode = mode;

        if (mInstance)
        {
            mInstance.gameObject.SetActive(true);
            mInstance.TransitionIn();
        }
        else SceneManager.LoadScene("InviteNotification", LoadSceneMode.Additive);
    }

    public static void Hide()
    {
        if (mInstance != null) mInstance.Remove();
    }
}
