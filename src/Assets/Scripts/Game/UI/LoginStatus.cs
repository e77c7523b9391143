/*
 * Animates a login status label. Each frame it copies Login.status and, while that value is
 * nonzero, shows the bold localized text for key login_ plus its number. Zero to three dots follow
 * the text and advance every half second.
 */
using UnityEngine;

public class LoginStatus : MonoBehaviour
{
    private const float interval = 0.5f;

    private UILabel label;

    private Login.Status mStatus;

    private float mTimer;

    private int mSuffix;

    void Start()
    {
        label = GetComponent<UILabel>();
        label.text = string.Empty;
        mStatus = Login.Status.Nothing;
    }

    void Update()
    {
        if (Login.status != mStatus)
        {
            mStatus = Login.status;
        }

        // Only this branch writes the label, so when the status goes back to zero the last text
        // stays. The timer and the dot count also stop then.
        if (mStatus != 0)
        {
            mTimer += Time.deltaTime;
            string text = Localization2.GetBold("login_" + (int)mStatus);

            if (mTimer > interval)
            {
                mTimer = 0;
                mSuffix++;
                // Wraps the count so the dots cycle 1, 2, 3, none, one step per tick.
                mSuffix %= 4;

            }

            for (int i = 0; i < mSuffix; i++)
            {
                text += ".";
            }

            label.text = text;
        }
    }
}
