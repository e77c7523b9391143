/*
 * Opens the staff screen as an additive scene with an Assign tab and a Handbook tab. Show stores
 * the vehicle kind and the panel to return to in statics, because the loaded scene's Start reads
 * them afterwards. Start passes the kind to StaffTankAssign and selects Assign. Destroying the
 * object unloads the scene, and Back reopens TankPanel only when that panel was the origin.
 */
using System;
using UnityEngine.SceneManagement;

public class StaffTankPanel : UISystem
{
    public enum Tab
    {
        Unknown = -1,
        Assign,
        Handbook,
    }

    public UITab tabPanel;
    public StaffTankAssign tankAssign;
    public StaffHandbook handbook;

    public override bool CheckHandbook{ get { return true; } }

    private Tab mTab = Tab.Unknown;

    private static StaffTankPanel mInstance;
    public static StaffTankPanel instance{ get{ return mInstance; } }
    private static short mShowVehicle = -1;

    private static Type LastPanel = null;
    public static void Show(short vehicle = -1)
    {
        mShowVehicle = vehicle;
        if (TankPanel.instance != null)
        {
            LastPanel = typeof(TankPanel);
        }
        else
        {
            LastPanel = typeof(LobbyFlow);
        }
        SceneManager.LoadScene("StaffTank", LoadSceneMode.Additive);
    }

    private void OnDestroy()
    {
        SceneManager.UnloadSceneAsync("StaffTank");
    }

    // Use this for initialization
    void Start ()
    {
        mInstance = this;

        // Both tabs start active; SetTab from Unknown then deactivates both and reactivates
        // Assign, which runs StaffTankAssign.OnEnable again after SetShowVehicle has set the kind.
        tankAssign.gameObject.SetActive(true);
        handbook.gameObject.SetActive(true);
        tankAssign.SetShowVehicle(mShowVehicle);
        SetTab(Tab.Assign);

        TransitionIn();
    }

    protected override void TransitionIn()
    {
        UIHider.Hide(UIHider.Layer.BottomBar, true);
        Bokeh.SetIn();

        UIHider.HideImmediately(UIHider.Layer.SecondaryTopBar);
        UIHider.HideImmediately(UIHider.Layer.SecondaryBottomBar);
        UIHider.Show(UIHider.Layer.SecondaryTopBar);
        UIHider.Show(UIHider.Layer.SecondaryBottomBar);
    }

    protected override void TransitionOut()
    {
        UIHider.Hide(UIHider.Layer.SecondaryTopBar);
        UIHider.Hide(UIHider.Layer.SecondaryBottomBar);
        UIHider.Show(UIHider.Layer.BottomBar, true);
        Bokeh.Lift();

        // Destroys after a short delay; OnDestroy then unloads the scene.
        Destroy(gameObject, 0.03f);
    }

    public void OnButtonBack()
    {
        Remove();
        if (LastPanel == typeof(TankPanel))
        {
            TankPanel.Show(mShowVehicle);
        }
    }

    public void SetTab(Tab tab)
    {
        OnChangeTab((int)tab);
        tabPanel.SetTab((int)mTab);
    }

    /// <summary>
    /// Hides the current tab's object, or both when no tab is set, then shows the new one; an index
    /// other than Assign or Handbook leaves both hidden.
    /// </summary>
    public void OnChangeTab(int index)
    {
        if (mTab == Tab.Assign)
        {
            tankAssign.gameObject.SetActive(false);
        }
        else if (mTab == Tab.Handbook)
        {
            handbook.gameObject.SetActive(false);
        }
        else
        {
            tankAssign.gameObject.SetActive(false);
            handbook.gameObject.SetActive(false);
        }

        mTab = (Tab)index;

        if (index == (int)Tab.Assign)
        {
            tankAssign.gameObject.SetActive(true);
        }
        else if (index == (int)Tab.Handbook)
        {
            handbook.gameObject.SetActive(true);
        }
    }
}
