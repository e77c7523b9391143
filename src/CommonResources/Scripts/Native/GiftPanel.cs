/*
 * Loads the "Gift" scene additively on top of the current scenes; both transition overrides are
 * empty.
 */
using DataStructure;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GiftPanel : UISystem
{
    public static void Show ()
    {
		SceneManager.LoadScene("Gift",LoadSceneMode.Additive);
    }

    protected override void TransitionIn()
    {
    }

    protected override void TransitionOut()
    {
    }
}
