/*
 * Hosts the company screen in an additively loaded Company scene and switches between an entrance
 * page for players without a company and the member page for players with one. Start subscribes to
 * the company create, load, leave and join events, and each one reruns RefreshEntrance or
 * refreshes the member page. TransitionOut destroys the panel, which triggers OnDestroy, and
 * OnDestroy unloads the scene.
 */
using UnityEngine;

public class CompanyPanel : UISystem
{
    [SerializeField]
    CompanyEntrance pageEntrance;
    [SerializeField]
    CompanyMember pageMember;

    #region unity
    void Start()
    {
        Events.Subscribe(EventEnum.OnCompanyCreate, OnCompanyCreate);
        Events.Subscribe(EventEnum.OnCompanyLoad, OnCompanyLoad);
        Events.Subscribe(EventEnum.OnCompanyLeave, OnCompanyLeave);
        Events.Subscribe<int>(EventEnum.OnCompanyJoin, OnMemberJoin);

        TransitionIn();
    }
    #endregion

    public static void Show()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Company", UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    void OnDestroy()
    {
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("Company");
    }

    #region animations
    protected override void TransitionIn()
    {
        UIHider.Hide(UIHider.Layer.BottomBar, true);

        Bokeh.SetIn();

        // The secondary bars are hidden immediately before being shown.
        UIHider.HideImmediately(UIHider.Layer.SecondaryTopBar, false);
        UIHider.HideImmediately(UIHider.Layer.SecondaryBottomBar, false);

        UIHider.Show(UIHider.Layer.SecondaryTopBar, false);
        UIHider.Show(UIHider.Layer.SecondaryBottomBar, false);

        RefreshEntrance();
    }

    protected override void TransitionOut()
    {
        UIHider.Hide(UIHider.Layer.SecondaryTopBar, false);
        UIHider.Hide(UIHider.Layer.SecondaryBottomBar, false);

        UIHider.Show(UIHider.Layer.BottomBar, true);

        Bokeh.Lift();

        Destroy(gameObject);
    }
    #endregion

    /// <summary>
    /// Each time the member page is chosen, its info, member list and event list are all refreshed.
    /// </summary>
    void RefreshEntrance()
    {
        if (!LocalCompany.Instance.HasCompany())
        {
            pageEntrance.gameObject.SetActive(true);
            pageMember.gameObject.SetActive(false);
        }
        else
        {
            pageMember.gameObject.SetActive(true);
            pageEntrance.gameObject.SetActive(false);

            pageMember.RefreshInfo();
            pageMember.RefreshMemberListing();
            pageMember.RefreshEventListing();
        }
    }

    public void OnButtonBack()
    {
        Remove();
    }

    #region event callbacks
    void OnCompanyCreate()
    {
        RefreshEntrance();
    }

    void OnCompanyLoad()
    {
        RefreshEntrance();
    }

    /// <summary>
    /// Reruns the page choice, then clears the member page's cached event groups.
    /// </summary>
    void OnCompanyLeave()
    {
        RefreshEntrance();
        pageMember.OnCompanyLeave();
    }

    /// <summary>
    /// A join by the local player reruns the page choice; a join by anyone else only refreshes the
    /// member page's lists.
    /// </summary>
    void OnMemberJoin(int memberID)
    {
        if (memberID == LocalAccount.Data.mAccountID)
        {
            RefreshEntrance();
        }
        else
        {
            pageMember.RefreshMemberListing();
            pageMember.RefreshEventListing();
        }
    }
    #endregion
}
