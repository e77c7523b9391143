/*
 * Hides the back button while the guide value is 202 or less, then shows it again for -1, since -1
 * also passes the first check.
 */
using UnityEngine;

public class GuideGameUIHelper : MonoBehaviour
{
    [SerializeField]
    private GameObject buttonBack;
	// Use this for initialization
	void Start ()
    {
        if (LocalGuide.Instance.CurGuide <= 202)
        {
            buttonBack.gameObject.SetActive(false);
        }

        if (LocalGuide.Instance.CurGuide == -1)
        {
            buttonBack.gameObject.SetActive(true);
        }
	}
}
