/*
 * Shows an amount next to a currency icon beside the UILabel on this object. Set caches the label
 * and creates the icon once from a Resources template. It hides both for Currency.None, names the
 * sprite after the lowercase currency, scales the icon to the label height and places it left of
 * the text according to the label pivot. SetColor tints the label relative to its first-seen
 * color. Get returns the last amount given to Set.
 */
using UnityEngine;

public class PriceTag : MonoBehaviour
{
    private const float Margin = 8f;
    private Color mLabelColor;
    private long mAmount;
    private UILabel mLabel;
    private UISprite mIcon;
    private bool mTintCached;

    public void Set(Currency currency, long amount)
    {
        mAmount = amount;

        if (!mLabel) mLabel = GetComponent<UILabel>();
        if (!mIcon)
        {
            GameObject go = Instantiate(Resources.Load("Templates/Common/PriceCurrency")) as GameObject;
            GameUtility.Parent(go.transform, transform);
            mIcon = go.GetComponent<UISprite>();
        }

        // For Currency.None both widgets are hidden, but their text and sprite are still updated
        // below.
        if (currency == Currency.None)
        {
            mLabel.enabled = false;
            mIcon.enabled = false;
        }
        else
        {
            mLabel.enabled = true;
            mIcon.enabled = true;
        }

        mLabel.text = GameUtility.Bold(amount.ToString("N0"));
        mIcon.spriteName = currency.ToString().ToLower();
        mIcon.MakePixelPerfect();

        // The icon becomes label height + 2 and keeps the sprite's aspect. A 20-high label and a
        // 30x20 pixel-perfect sprite give an icon 22 high and 33 wide.
        int dim = mLabel.height + 2;
        mIcon.width = (int)((float)dim * mIcon.width / mIcon.height);
        mIcon.height = dim;

        Vector3 shift = new Vector3(0f, 1f, 0f);

        // Puts the icon's centre half its width plus Margin left of the text's left edge, measured
        // from the pivot. For a Center pivot with label width 100 and icon width 33: -(16.5 + 50 +
        // 8) = -74.5.
        switch (mLabel.pivot)
        {
            case UIWidget.Pivot.TopLeft:
            case UIWidget.Pivot.Left:
            case UIWidget.Pivot.BottomLeft:
                shift.x -= mIcon.width * 0.5f + Margin;
                break;
            case UIWidget.Pivot.Top:
            case UIWidget.Pivot.Center:
            case UIWidget.Pivot.Bottom:
                shift.x -= (mIcon.width * 0.5f) + (mLabel.width * 0.5f) + Margin;
                break;
            case UIWidget.Pivot.TopRight:
            case UIWidget.Pivot.Right:
            case UIWidget.Pivot.BottomRight:
                shift.x -= (mIcon.width * 0.5f) + mLabel.width + Margin;
                break;
        }

        shift.y += 2f;

        mIcon.transform.localPosition = shift;
    }

    public void SetColor(Color col, bool overriding)
    {
        if (!mTintCached)
        {
            // Needs Set to have run so mLabel is assigned. Caching the first color means repeated
            // non-overriding tints multiply that base color, not the previous tint.
            mLabelColor = mLabel.color;
            mTintCached = true;
        }
        if (overriding)
            mLabel.color = col;
        else
            mLabel.color = mLabelColor * col;
    }

    public long Get()
    {
        return mAmount;
    }
}
