/*
 * Popup for a missing currency, loaded as an additive scene. Show stores the type in a static
 * field before loading, because the popup object exists only once the scene has loaded. Its Start
 * then publishes the instance and turns on the matching child panel. Destroying the object clears
 * the instance and unloads the scene, so instance is non-null only while the popup exists.
 */
using UnityEngine;

public class CurrencyShortage : UISystem
{

	public enum CurrencyType
	{
	    Diamond,
        Gold,
		Ticket,
		WPTicket,
	};
    public GameObject pDiamond;
    public GameObject pGold;
    public GameObject pTicket;
	public GameObject pWPTicket;
    static CurrencyType mType;
    static CurrencyShortage mInstance;

	public static CurrencyShortage instance
	{
	    get
	    {
	        return mInstance;
	    }
	}

//components
    protected override void TransitionIn()
    {
        pDiamond.SetActive(mType == CurrencyType.Diamond);
        pGold.SetActive(mType == CurrencyType.Gold);
        pTicket.SetActive(mType == CurrencyType.Ticket);
		pWPTicket.SetActive(mType == CurrencyType.WPTicket);
    }

    protected override void TransitionOut()
    {
        Destroy(gameObject);
    }

  //UI
    public static void Show(CurrencyType type)
    {
        mType = type;
        UnityEngine.SceneManagement.SceneManager.LoadScene("CurrencyShortage", UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    void OnDestroy()
    {
        mInstance = null;
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("CurrencyShortage");
    }

    // Use this for initialization
    void Start()
    {
        mInstance = this;
        TransitionIn();
    }

    public void OnButtonCloseClicked()
    {
        Remove();
    }
}
