/*
 * Keeps a static handle to the first SceneRoot that wakes, cleared only when that same object is
 * destroyed. Hide and Show toggle its GameObject and do nothing while no handle is set.
 */
using UnityEngine;

public class SceneRoot : MonoBehaviour 
{
    public static SceneRoot instance;

	void Awake ()
    {
        if (instance == null)
        {
            instance = this;
        }
	}

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static void Hide()
    {
        if (instance != null)
        {
            instance.gameObject.SetActive(false);
        }
    }

    public static void Show()
    {
        if (instance != null)
        {
            instance.gameObject.SetActive(true);
        }
    }
}
