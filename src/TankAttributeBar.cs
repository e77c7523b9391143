/*
 * Renders one tank attribute as a name label and value text from AttributeHelp.Calc, which can
 * include staff, exterior, skill tree and mastery contributions. When the averaged value differs
 * from the third result, it shows that value with a colored bonus breakdown; otherwise it shows a
 * plain value formatted per attribute. Armor is shown as front, side and rear figures from three
 * more Calc calls. Value, MinValue and MaxValue keep the averaged value and the first and second
 * Calc results.
 */
using System;
using UnityEngine;

public class TankAttributeBar : MonoBehaviour
{
    public UILabel name;
    public UISprite barBack;
    public UISprite barMediium;
    public UISprite barFront;
    public UILabel value;
    public UILabel value2;
    float mValue;
    public float Value { get { return mValue;} }
    float mMinValue;
    public float MinValue { get { return mMinValue; } }
    float mMaxValue;
    public float MaxValue { get { return mMaxValue; } }

    public void SetData(Instance.Vehicle vehicle, AugmentType aType, bool withSkilltree, bool withStaff = true, bool withExterior = true, bool withMastery = true)
    {
        float val, min, max;
        AttributeHelp.Calc(aType, vehicle, out val, out min, out max, withStaff, withExterior, withSkilltree, withMastery);
        // currMidVal is the mean of the first two results, and midDelta is its gap to the third.
        // Example: 100 and 120 average to 110; a third result of 100 gives midDelta 10, shown as
        // "110" and "(100+10)". The 0.0001 band treats float noise as no difference.
        float currMidVal = (val + min) * 0.5f;
        float midDelta = currMidVal - max;

        name.text = GameUtility.Bold(GetAttributeName(aType));
        if (midDelta > 0.0001f || midDelta < -0.0001f)
        {
            if(aType == AugmentType.Armor)
            {
                float frontMin, frontMax, sideMin, sideMax, rearMin, rearMax;
                AttributeHelp.Calc(AugmentType.ArmorFront, vehicle, out frontMin, out frontMin, out frontMax, withStaff, withExterior, true, true);
                AttributeHelp.Calc(AugmentType.ArmorSide, vehicle, out sideMin, out sideMin, out sideMax, withStaff, withExterior, true, true);
                AttributeHelp.Calc(AugmentType.ArmorRear, vehicle, out rearMin, out rearMin, out rearMax, withStaff, withExterior, true, true);

                // Each difference is computed from already rounded values, so it agrees with the
                // rounded figures in the same string; [4ECA59FF]…[-] is an NGUI color tag around
                // each difference.
                value.text = string.Format("{0}/{1}/{2}({3}+[4ECA59FF]{6}[-]/{4}+[4ECA59FF]{7}[-]/{5}+[4ECA59FF]{8}[-])",
                    Mathf.RoundToInt(frontMin),
                    Mathf.RoundToInt(sideMin),
                    Mathf.RoundToInt(rearMin),
                    Mathf.RoundToInt(frontMax),
                    Mathf.RoundToInt(sideMax),
                    Mathf.RoundToInt(rearMax),
                    Mathf.RoundToInt(frontMin) - Mathf.RoundToInt(frontMax),
                    Mathf.RoundToInt(sideMin) - Mathf.RoundToInt(sideMax),
                    Mathf.RoundToInt(rearMin) - Mathf.RoundToInt(rearMax));
                value2.text = string.Empty;
            }
            else
            {
                string format = "N0";
                value.text = "[4ECA59FF]" + currMidVal.ToString(format);
                value2.text = "(" + max.ToString(format) + "+" + "[4ECA59FF]" + midDelta.ToString(format) + "[-])";
            }
        }
        else
        {
            
            // Makes the same three Calc calls as above, but shows only the rounded front, side and
            // rear figures.
            if(aType == AugmentType.Armor)
            {
                float frontMin, frontMax, sideMin, sideMax, rearMin, rearMax;
                AttributeHelp.Calc(AugmentType.ArmorFront, vehicle, out frontMin, out frontMin, out frontMax, withStaff, withExterior, true, true);
                AttributeHelp.Calc(AugmentType.ArmorSide, vehicle, out sideMin, out sideMin, out sideMax, withStaff, withExterior, true, true);
                AttributeHelp.Calc(AugmentType.ArmorRear, vehicle, out rearMin, out rearMin, out rearMax, withStaff, withExterior, true, true);

                value.text = string.Format("{0}/{1}/{2}", 
                    Mathf.RoundToInt(frontMin),
                    Mathf.RoundToInt(sideMin),
                    Mathf.RoundToInt(rearMin));
                value2.text = string.Empty;
            }
            else
            {
                var postfix = string.Empty;
                string format = "N0";
                // ReloadTime uses one decimal and a reload suffix, and SpeedLimit gets a speed
                // suffix. Hitpoint is truncated toward zero before N0 formatting, so 1234.7 shows
                // as 1234 rather than 1235. Other types use N0 with no suffix.
                if(aType == AugmentType.ReloadTime)
                {
                    format = "N1";
                    postfix = Localization2.Get("tank_att_postfix_reload");
                }
                else if (aType == AugmentType.SpeedLimit)
                {
                    postfix = Localization2.Get("tank_att_postfix_speed");
                }
                else if (aType == AugmentType.Hitpoint)
                {
                    currMidVal = (int)currMidVal;
                }
                value.text = string.Format(Localization2.Get("tank_attribute_bar"), currMidVal.ToString(format), postfix);
                value2.text = string.Empty;
            }
        }

        // Stores currMidVal after the Hitpoint truncation, so in this branch Value matches the
        // displayed number.
        mValue = currMidVal;
        mMinValue = val;
        mMaxValue = min;
    }

    /// <summary>
    /// Types without a case return an empty name.
    /// </summary>
    private string GetAttributeName(AugmentType aType)
    {
        switch (aType)
        {
            case AugmentType.Damage:
                return Localization2.Get("arrt_s_damage");

            case AugmentType.Armor:
                return Localization2.Get("arrt_s_armor");

            case AugmentType.ReloadTime:
                return Localization2.Get("arrt_s_reload");

            case AugmentType.Hitpoint:
                return Localization2.Get("arrt_s_hp");

            case AugmentType.SpeedLimit:
                return Localization2.Get("arrt_s_speed");

            case AugmentType.TraversalSpeed:
                return Localization2.Get("arrt_s_traversalspeed");

            case AugmentType.Range:
                return Localization2.Get("arrt_s_range");

            case AugmentType.ShellSpeed:
                return Localization2.Get("arrt_s_shell_speed");

            default:
                return string.Empty;
        }
    }

    private float GetAttributePercent(float val, AugmentType aType)
    {
        switch (aType)
        {
            case AugmentType.Damage:
                return val / 2000.0f;

            case AugmentType.Hitpoint:
                return val / 14000.0f;

            case AugmentType.Armor:
                return val / 160.0f;

            case AugmentType.ReloadTime:
                return (8.0f - val) / 6.0f;

            case AugmentType.SpeedLimit:
                return val / 80.0f;

            default:
                return 1.0f;
        }
    }
}
