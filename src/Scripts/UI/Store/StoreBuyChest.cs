/*
 * Shows a chest purchase-succeeded screen. Show keeps the count in a static field and additively
 * loads a scene, and the instance in that scene reads the count in Start. Destroying the object
 * unloads the scene again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StoreBuyChest : MonoBehaviour
{
    public UILabel pBuyNum;

    static long mBuyNum;

    public static void Show(long num)
    {
        // Static, so the instance created by the scene load below can read it in Start.
        mBuyNum = num;
        SceneManager.LoadScene("StoreBuyChestSucceed", LoadSceneMode.Additive);
    }

    void Start()
    {
        pBuyNum.text = string.Format(Localization2.Get("store_buychest_buynum"), mBuyNum);

        if (LocalHandbook.Instance.CheckBook(GetType().Name))
        {
            LocalHandbook.Instance.BeginHandbook();
        }
    }

    void OnDestroy()
    {
        SceneManager.UnloadSceneAsync("StoreBuyChestSucceed");
    }

    public void OnButtonGoToClicked()
    {
        Events.Invoke(EventEnum.CloseStore);
        DestroyImmediate(gameObject);
        ChestDisplay.Show();
    }

    public void OnButtonBack()
    {
        DestroyImmediate(gameObject);
    }
}
