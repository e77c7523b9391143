/*
 * A holder for an optional countdown HUD and a full-screen effect, both created through the static
 * Create. The effect is loaded asynchronously from the effects bundle, and each loaded asset
 * replaces the one already shown. ChangeEffect swaps or removes the effect; Remove destroys the
 * effect, the countdown and the holder itself.
 */
using UnityEngine;

public class AbilityFullScreenEffectWithHUD : MonoBehaviour
{
    GameObject mFullScreenEffect;
    GameObject mCountdown;

    public void Setup(string effectName, CooldownSystem cooldownSys)
    {
        mCountdown = null;
        // The countdown HUD is created only when a cooldown system is given.
        if(cooldownSys != null)
        {
            mCountdown = Instantiate(Resources.Load("Templates/Game/Abilities/AbilityCountdownHUD")) as GameObject;
            mCountdown.GetComponent<UltimateCountdown>().Setup(cooldownSys);
        }

        if (!string.IsNullOrEmpty(effectName))
        {
            // The effect arrives later through OnEffectPrepared, so it is not yet present when
            // Setup returns.
            ABM.Prepare("effects", effectName, OnEffectPrepared);
        }
    }
    void OnEffectPrepared(Object data)
    {
        // A null asset is ignored. Otherwise the current effect is destroyed first, so only one
        // full-screen effect is held at a time.
        if (data != null)
        {
            if (mFullScreenEffect != null)
            {
                DestroyImmediate(mFullScreenEffect);
                mFullScreenEffect = null;
            }
            mFullScreenEffect = Instantiate(data) as GameObject;
            UIEffect.SetParentRelation(mFullScreenEffect.transform, false);
        }
    }
    public void ChangeEffect(string effectName)
    {
        Debug.Log(effectName);
        // A non-empty name loads the new effect and swaps it in when ready; an empty or null name
        // removes the current effect at once.
        if (!string.IsNullOrEmpty(effectName))
        {
            ABM.Prepare("effects", effectName, OnEffectPrepared);
        }
        else
        {
            if (mFullScreenEffect)
            {
                DestroyImmediate(mFullScreenEffect);
            }
            mFullScreenEffect = null;
        }
    }
    public void Remove()
    {
        if (mFullScreenEffect)
        {
            DestroyImmediate(mFullScreenEffect);
        }
        mFullScreenEffect = null;
        if(mCountdown)
        {
            DestroyImmediate(mCountdown);
        }

        mCountdown = null;
        Destroy(gameObject);
    }
    public static AbilityFullScreenEffectWithHUD Create(string effectName, bool withCountdown, CooldownSystem cooldownSys = null)
    {
        GameObject go = new GameObject("_AbilityFullscreenEffect", typeof(AbilityFullScreenEffectWithHUD));
        AbilityFullScreenEffectWithHUD af = go.GetComponent<AbilityFullScreenEffectWithHUD>();
        af.Setup(effectName, cooldownSys);
        return af;
    }
}
