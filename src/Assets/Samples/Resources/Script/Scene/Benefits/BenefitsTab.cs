/*
 * Marks a tab as selected by showing its sprite and switching its label between two fixed colors.
 */
using UnityEngine;

public class BenefitsTab : MonoBehaviour 
{
    public UISprite sprite;
    public UILabel label;

    static readonly Color32 activeFontColor = new Color32(255, 255, 255, 255);
    static readonly Color32 inactiveFontColor = new Color32(131, 170, 191, 255);

    public void SetSelected(bool selected)
    {
        sprite.gameObject.SetActive(selected);
        label.color = selected ? activeFontColor : inactiveFontColor;
    }
}
