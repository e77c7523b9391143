/*
 * A HUD for the supercharge ability: Setup hands the ability to the countdown and, if the prefab
 * loads, shows a full-screen effect under the UI. Hide destroys that effect at once and then the
 * HUD itself.
 */
using UnityEngine;

public class AbilitySuperChargeHUD : MonoBehaviour
{
    public UltimateCountdown countdown;

    AbilitySuperChargeTD mAbility;
    GameObject mFullScreenEffect;

    public void Setup(AbilitySuperChargeTD ability)
    {
        mAbility = ability;
        countdown.Setup(mAbility);
        GameObject prefab = ABM.Load<GameObject>("effects", "ability_supercharge");
        if (prefab != null)
        {
            mFullScreenEffect = Instantiate(prefab) as GameObject;
            UIEffect.SetParentRelation(mFullScreenEffect.transform, false);
        }
    }
    public void Hide()
    {
        if (mFullScreenEffect)
        {
            DestroyImmediate(mFullScreenEffect);
        }
        mFullScreenEffect = null;
        Destroy(gameObject);
    }
}
