/*
 * One keypad key: Setup stores its digit and owner, and a click appends that digit through the
 * owner.
 */
using UnityEngine;

public class NumberInputItem : MonoBehaviour
{
    public UILabel label;

    NumberInput mOwner;
    int mValue;
    UIWidget mWidget;
    Color mColor;

    public void Setup(int value, NumberInput owner)
    {
        mValue = value;
        mOwner = owner;
    }

    void OnClick()
    {
        mOwner.Append(mValue);
    }
}
