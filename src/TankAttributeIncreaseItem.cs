/*
 * Row showing an attribute's current value and, when it rises, the increased value with an arrow,
 * in a float overload and an int overload.
 */
using UnityEngine;

public class TankAttributeIncreaseItem : MonoBehaviour
{
    public UILabel mName;
    public UILabel mValue;
    public UILabel mIncrease;
    public UISprite mArrow;

    private bool mInitialized = false;
    private Vector3 mValuePos;
    private Vector3 mIncreasePos;

    public void SetData(string name, float val, float increase, bool bold = false, bool percent = false)
    {
        // Caches the designed label positions on first use, so later calls can move the value
        // label into the increase slot and back.
        if (!mInitialized)
        {
            mValuePos = mValue.transform.localPosition;
            mIncreasePos = mIncrease.transform.localPosition;
            mInitialized = true;
        }

        mName.text = name;
        if (percent)
        {
            // Absolute values are displayed, but the comparison below uses the signed inputs.
            mValue.text = string.Format("{0:P}", Mathf.Abs(val));
            mIncrease.text = string.Format("{0:P}", Mathf.Abs(increase));
        }
        else
        {
            mValue.text = Mathf.Abs(val).ToString("N2");
            mIncrease.text = Mathf.Abs(increase).ToString("N2");
        }

        if (bold)
        {
            mName.text = GameUtility.Bold(mName.text);
            mValue.text = GameUtility.Bold(mValue.text);
            mIncrease.text = GameUtility.Bold(mIncrease.text);
        }

        // With no visible rise, the increase label and arrow hide and the value takes the increase
        // label's place. Example: 1.5 to 1.5005 differs by 0.0005, below 0.001, so it is hidden.
        if (increase - val < 0.001f)
        {
            mIncrease.gameObject.SetActive(false);
            mArrow.gameObject.SetActive(false);
            mValue.transform.localPosition = mIncreasePos;
        }
        else
        {
            mIncrease.gameObject.SetActive(true);
            mArrow.gameObject.SetActive(true);
            mValue.transform.localPosition = mValuePos;
        }
    }

    /// <summary>
    /// Hides the increase and arrow unless increase exceeds val, and never moves the value label,
    /// so it stays where an earlier float call left it.
    /// </summary>
    public void SetData(string name, int val, int increase, bool bold = false)
    {
        if (bold)
        {
            mName.text = GameUtility.Bold(name);
            mValue.text = GameUtility.Bold(Mathf.Abs(val).ToString("N0"));
            mIncrease.text = GameUtility.Bold(increase.ToString("N0"));
        }
        else
        {
            mName.text = name;
            mValue.text = Mathf.Abs(val).ToString("N0");
            mIncrease.text = increase.ToString("N0");
        }

        if (increase - val <= 0)
        {
            mIncrease.gameObject.SetActive(false);
            mArrow.gameObject.SetActive(false);
        }
        else
        {
            mIncrease.gameObject.SetActive(true);
            mArrow.gameObject.SetActive(true);
        }
    }
}
