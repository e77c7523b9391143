/*
 * Opens the benefits screen as an additively loaded scene that holds one tracked instance. Show
 * removes any current instance and loads the scene. Start then records the new instance and plays
 * the transition in, which swaps the bottom bar for the secondary UI layers and picks the starting
 * tab. On close, the transition out destroys the object, and OnDestroy clears the instance and
 * unloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Benefits : UISystem
{
    public UIGrid grid;
    public BenefitsLoginReward loginReward;
    public BenefitsCheckIn checkIn;

    public enum Tab
    {
        LoginReward,
        CheckIn,
        /// <summary>
        /// Count is the number of tabs and sizes the tabs array.
        /// </summary>
        Count
    }

    public BenefitsTab[] tabs = new BenefitsTab[(int)Tab.Count];
    private Tab mTab;

    private static Benefits mInstance;
    public static Benefits instance { get { return mInstance; } }

    private void Start()
    {
        mInstance = this;
        TransitionIn();
    }

    private void OnDestroy()
    {
        mInstance = null;
        SceneManager.UnloadSceneAsync("Benefits");
    }

    static public void Show()
    {
        RemoveInstance();
        SceneManager.LoadScene("Benefits", LoadSceneMode.Additive);
    }

    static public void RemoveInstance()
    {
        if (mInstance)
            mInstance.Remove();
        mInstance = null;
    }

    protected override void TransitionIn()
    {
        UIHider.Hide(UIHider.Layer.BottomBar, true);
        Bokeh.SetIn();
        // Each layer is hidden immediately and then shown, so it animates in from a hidden state
        // every time.
        UIHider.HideImmediately(UIHider.Layer.SecondaryTopBar);
        UIHider.HideImmediately(UIHider.Layer.SecondaryBottomBar);
        UIHider.HideImmediately(UIHider.Layer.SecondaryContent);
        UIHider.Show(UIHider.Layer.SecondaryTopBar);
        UIHider.Show(UIHider.Layer.SecondaryBottomBar);
        UIHider.Show(UIHider.Layer.SecondaryContent);
        RefreshTabs();
        // Defaults to the login-reward tab unless RefreshTabs has just hidden it.
        if (tabs[(int)Tab.LoginReward].gameObject.activeSelf)
            SetTab(Tab.LoginReward);
        else
            SetTab(Tab.CheckIn);
        loginReward.Setup();
    }

    protected override void TransitionOut()
    {
        UIHider.Hide(UIHider.Layer.SecondaryTopBar);
        UIHider.Hide(UIHider.Layer.SecondaryBottomBar);
        UIHider.Hide(UIHider.Layer.SecondaryContent);
        UIHider.Show(UIHider.Layer.BottomBar, true);
        Bokeh.Lift();
        gameObject.DelayedDestroy(0.2f);
    }

    public void OnButtonBack()
    {
        Remove();
    }

    public void OnButtonTab()
    {
        UIButton2 b = UIButton2.current;
        Tab tab = Tab.LoginReward;
        // Matches the clicked button's BenefitsTab against the array; a button that matches
        // nothing falls back to LoginReward.
        for (int i = 0; i < (int)Tab.Count; ++i)
            if (b.GetComponent<BenefitsTab>() == tabs[i])
            {
                tab = (Tab)i;
                break;
            }

        SetTab(tab);
    }

    private void RefreshTabs()
    {
        // From seven logins on, the login-reward tab is hidden, and the grid repositions to close
        // the gap it leaves.
        if (LocalRewards.loginCount >= 7)
        {
            tabs[(int)Tab.LoginReward].gameObject.SetActive(false);
        }
        grid.Reposition();
    }

    void SetTab(Tab tab)
    {
        mTab = tab;
        for (int i = 0; i < (int)Tab.Count; ++i)
            tabs[i].SetSelected((int)mTab == i);
        loginReward.gameObject.SetActive(tab == Tab.LoginReward);
        checkIn.gameObject.SetActive(tab == Tab.CheckIn);
    }
}
