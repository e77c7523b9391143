/*
 * Store screen shell. Show records the tab and animation flag in static fields and additively
 * loads the Store scene. The loaded instance's Start registers it as the singleton, hides every
 * panel, opens the recorded tab and plays the transition. Tabs index panels by Merchandise value.
 * Close events destroy the screen at once, Back goes through Remove, and OnDestroy clears the
 * singleton and unloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Event = EventEnum;

public class StorePanel : UISystem
{
    private static StorePanel mInstance;
    public static StorePanel instance { get { return mInstance; } }

    public override bool CheckHandbook
    {
        get
        {
            return true;
        }
    }

    // UI
    public UITab tabUI;
    public Transform[] panels;

    static Merchandise mTab;
    static bool mAnimate;

    protected override void TransitionIn()
    {
        UIHider.Hide(UIHider.Layer.BottomBar);
        if (mAnimate)
        {
            Bokeh.SetIn();
            UIHider.HideImmediately(UIHider.Layer.SecondaryContent);
            UIHider.Show(UIHider.Layer.SecondaryContent);
        }
    }

    protected override void TransitionOut()
    {
        UIHider.Hide(UIHider.Layer.SecondaryContent);
        UIHider.Show(UIHider.Layer.BottomBar);
        Bokeh.Lift();
        // The delay gives the hide transitions 0.2 s before the object and its scene go away.
        Destroy(gameObject, 0.2f);
    }

    public static void Show(Merchandise tab, bool animate = true)
    {
        mTab = tab;
        mAnimate = animate;

        SceneManager.LoadScene("Store", LoadSceneMode.Additive);
    }

    private void OnDestroy()
    {
        mInstance = null;
        SceneManager.UnloadSceneAsync("Store");
    }

    private void Start()
    {
        mInstance = this;
        Events.Subscribe(Event.CloseStore, CloseStore);
        Events.Subscribe(Event.DiamondJumpPage, OnDiamondJumpPage);

        for (int i = 0; i < panels.Length; ++i) panels[i].gameObject.SetActive(false);
        
        SetTab(mTab);
        TransitionIn();
    }

    public void OnTabChanged(int tab)
    {
        // Hides the previously recorded tab's panel first, which is why mTab is updated last.
        panels[(int)mTab].gameObject.SetActive(false);
        panels[tab].gameObject.SetActive(true);
        UIAnimation.FlyIn(panels[tab].gameObject, Vector3.zero, new Vector3(300, 0, 0));
        mTab = (Merchandise)tab;
    }

    public void SetTab(Merchandise tab)
    {
        OnTabChanged((int)tab);
        // Keeps the tab widget in step with the panel when the tab is set from code.
        tabUI.SetTab((int)mTab);
    }

    void CloseStore()
    {
        DestroyImmediate(gameObject);
    }

    void OnDiamondJumpPage()
    {
        DestroyImmediate(gameObject);
    }

    public void OnButtonBack()
    {
        Remove();
    }

    public void OnPurchaseBluevip()
    {
        Environment.Instance.OpenWindowInWebBox(string.Format(Defines.BLUE_VIP_PURCHASE, 1));
    }
}
