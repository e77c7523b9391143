/*
 * Static helpers that start show and hide transitions on UI GameObjects by combining activation,
 * alpha tweens and position, rotation or scale animators. Entry animations mostly move the object
 * to an offset start pose and then animate it back to the pose it had when called, so the object
 * must be at its resting pose at call time. Exit animations run from the current pose to an offset
 * target. The IfNecessary variants act only on objects that are themselves active.
 */
using UnityEngine;

public class UIAnimation
{
    public static void SetActiveWithTransition(GameObject go, float duration = 0.2f, float alpha = 1f)
    { 
        // Skips objects that are already visible. An object that is active itself but sits under
        // an inactive parent still gets its fade restarted from 0.
        if (go.activeSelf && go.activeInHierarchy) return;
        
        go.SetActive(true);

        UIRect ui = go.GetComponent<UIRect>();

        // Without a UIRect the object is just switched on, with no fade.
        if (ui)
        {
            ui.alpha = 0f;
            TweenAlpha.Begin(go, duration, alpha);
        }
    }

    public static void FadeInIfNecessary(GameObject go, float duration = 0.3f, float alpha = 1f)
    {
        // Restarts the fade from transparent even when the object is already fully visible.
        if (go.activeSelf)
        {
            UIRect ui = go.GetComponent<UIRect>();

            if (ui)
            {
                ui.alpha = 0f;
                TweenAlpha.Begin(go, duration, alpha);
            }
        }
    }

    public static void FadeOutIfNecessary(GameObject go, bool setinactive = false, float duration = 0.2f)
    {
        if (go.activeSelf)
        {
            TweenAlpha.Begin(go, duration, 0f);

            // Deactivation is scheduled for the same duration as the fade, so it happens once the
            // object is transparent.
            if (setinactive)
                go.DelayedDeactivate(duration);
        }
    }

    public static void SwingInIfNecessary(GameObject go, bool left)
    {
        if (go.activeSelf)
        {
            // From the left, the object starts at +120 degrees around Y and x = -2048; from the
            // right, at -120 degrees and x = 2048. In both cases z is pushed to 600 before the
            // object animates back to zero rotation and its original position.
            Quaternion angle = Quaternion.AngleAxis(!left ? -120f : 120f, Vector3.up);
            go.transform.localRotation = angle;
            OscillateRotation.Begin(go, Vector3.zero, Vector3.zero);

            Vector3 originalPos = go.transform.localPosition;
            Vector3 pos = originalPos;
            pos.z = 600;
            pos.x = !left ? 2048f : -2048f;
            go.transform.localPosition = pos;
            OscillatePosition.Begin(go, originalPos, Vector3.zero);
        }
    }

    public static void SwingOutIfNecessary(GameObject go, bool left)
    {
        if (go.activeSelf)
        {
            // Only the animation targets are offset, and the current transform is left unchanged.
            // The object fades out in 0.1 s while it moves toward x = ±1250 and z = 600.
            OscillateRotation.Begin(go, new Vector3(0f, !left ? -45f : 45f, 0f), Vector3.zero);

            Vector3 originalPos = go.transform.localPosition;
            originalPos.z = 600;
            originalPos.x = !left ? 1250f : -1250f;
            OscillatePosition.Begin(go, originalPos, Vector3.zero);

            TweenAlpha.Begin(go, 0.1f, 0f);
        }
    }

    public static void DropIn(GameObject go)
    {
        Vector3 originalPos = go.transform.localPosition;
        Vector3 pos = originalPos;
        pos.y += 280f;
        go.transform.localPosition = pos;
        OscillatePosition.Begin(go, originalPos, Vector3.zero);
    }

    /// <summary>
    /// Unlike DropIn, the object is not moved first; it animates from where it is toward y = 2048
    /// and keeps x and z.
    /// </summary>
    public static void DropOut(GameObject go)
    {
        Vector3 originalPos = go.transform.localPosition;
        Vector3 pos = originalPos;
        pos.y = 2048f;
        OscillatePosition.Begin(go, pos, Vector3.zero);
    }

    public static void FlyIn(GameObject go, Vector3 target, Vector3 offset)
    {
        Vector3 originalPos = target + offset;
        go.transform.localPosition = originalPos;
        UIRect ui = go.GetComponent<UIRect>();

        if (ui)
        {
            go.GetComponent<UIRect>().alpha = 0f;
            TweenAlpha.Begin(go, 0.3f, 1f);
        }
        // Springs from target + offset to target with strength 15. When a UIRect is present, the
        // object also fades in over 0.3 s.
        SpringPosition.Begin(go, target, 15f);
    }

    public static void FlyOut(GameObject go, Vector3 offset)
    {
        Vector3 pos = go.transform.localPosition + offset;
        UIRect ui = go.GetComponent<UIRect>();

        if (ui)
        {
            TweenAlpha.Begin(go, 0.2f, 0f);
        }
        SpringPosition.Begin(go, pos, 15f);
    }

    public static void SlideInTop(GameObject go)
    {
        Vector3 originalPos = go.transform.localPosition;
        Vector3 pos = originalPos;
        pos.y += 200f;
        go.transform.localPosition = pos;
        OscillatePosition.Begin(go, originalPos, Vector3.zero);

        // This helper requires a UIRect, unlike the others, which check for one first.
        go.GetComponent<UIRect>().alpha = 0f;
        TweenAlpha.Begin(go, 0.2f, 1f);
    }

    public static void SlideOutBottom(GameObject go, bool setinactive)
    {
        Vector3 pos = go.transform.localPosition; 
        pos.y -= 150f;
        TweenPosition.Begin(go, 0.2f, pos);
        TweenAlpha.Begin(go, 0.2f, 0f);
        
        if (setinactive)
            go.DelayedDeactivate(0.2f);
    }

    /// <summary>
    /// The scale at call time becomes the rest scale; for example, with effect 5 a 1x object jumps
    /// to 5x and oscillates back to 1x. An existing OscillateScale is reused, and its strength and
    /// tightness are overwritten on every call.
    /// </summary>
    public static void Stamp(GameObject go, float effect = 5f)
    {
        Vector3 originalScale = go.transform.localScale;
        go.transform.localScale = originalScale * effect;

        OscillateScale scaler = go.GetComponent<OscillateScale>();

        if (scaler == null)
        {
            scaler = go.AddComponent<OscillateScale>();
        }

        scaler.strength = 700f;
        scaler.tightness = 43f;

        scaler.Begin(originalScale, Vector3.zero);
    }

    public static void TurnOn(GameObject go, float alpha = 1f)
    {
        // A UIHider, if present, takes over showing. Otherwise the object is activated and faded
        // in from 0, even if it was already active.
        UIHider hider = go.GetComponent<UIHider>();

        if (hider != null)
        {
            hider.Show();
        }
        else
        {
            go.SetActive(true);
            UIRect ui = go.GetComponent<UIRect>();

            if (ui)
            {
                ui.alpha = 0f;
                TweenAlpha.Begin(go, 0.2f, alpha);
            }
        }
    }

    public static void RewardRedeemTextEffect()
    {
        TextFlyInEffect.PlayAndFade(GameUtility.BoldItalic(Localization2.Get("reward_redeem_finished")), GameUtility.RewardRedeemTextEffectColor, 1f, 0f);
    }
}
