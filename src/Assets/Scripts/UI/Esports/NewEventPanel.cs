/*
 * Event panel loaded as an additive scene by Show. Start hides the bottom bar, applies the bokeh
 * backdrop and shows the panel. TransitionOut undoes this and destroys the object, and OnDestroy
 * unloads the scene. Each go-to button opens another panel and then calls Remove.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NewEventPanel : UISystem
{
    public static void Show()
    {
        SceneManager.LoadScene("NewEvent", LoadSceneMode.Additive);
    }

    void Start()
    {
        TransitionIn();
    }

    private void OnDestroy()
    {
        SceneManager.UnloadSceneAsync("NewEvent");
    }

    protected override void TransitionIn()
    {
        UIHider.Hide(UIHider.Layer.BottomBar, true);
        Bokeh.SetIn();
        UIHider.Show(transform, false);
    }

    protected override void TransitionOut()
    {
        UIHider.Hide(transform);
        UIHider.Show(UIHider.Layer.BottomBar, true);
        Bokeh.Lift();
        Object.Destroy(gameObject);
    }

    public void OnGotoWPChestClick()
    {
        WPStorePanel.Show(true);
        Remove();
    }

    public void OnGotoTankClick()
    {
        TankPanel.Show(Defines.NewEventVehicleKind, -1, null);
        Remove();
    }

    public void OnGotoRaffleClick()
    {
        StorePanel.Show(Merchandise.Slot, true);
        Remove();
    }

    public void OnCloseButtonClicked()
    {
        Remove();
    }
}
