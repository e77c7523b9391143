/*
 * On each tween update, writes Mathf.Lerp(from, to, factor) into the fillAmount of the
 * UIBasicSprite on the same object. The sprite is fetched lazily through cachedSprite. Begin
 * starts from the current fill and aims at the requested amount.
 */
using UnityEngine;

/// <summary>
/// Tweens the fill amount of a sprite.
/// </summary>

[RequireComponent(typeof(UIBasicSprite))]
[AddComponentMenu("NGUI/Tween/Tween Fill Amount")]
public class TweenFillAmount : UITweener
{
	public UIBasicSprite mSprite;
	
	[Range(0f, 1f)] public float from = 1f;
	[Range(0f, 1f)] public float to = 1f;

    public UIBasicSprite cachedSprite
    {
        get
        {
            // The lookup and the switch to Filled happen only while the field is unset. A sprite
            // assigned in the inspector keeps its own type.
            if (mSprite == null)
            {
                mSprite = GetComponent<UIBasicSprite>();

                //NGUI 3.7.2에서 설정 자동으로 해줬지만 3.7.6 부터 안 하는 것으로 보여서 추가함
                if (mSprite.type != UIBasicSprite.Type.Filled)
                {
                    mSprite.type = UIBasicSprite.Type.Filled;
                }
            }

            return mSprite;
        }
    }

    public float value
    {
        get
        {
            return cachedSprite.fillAmount;
        }
        set
        {
            cachedSprite.fillAmount = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    static public TweenFillAmount Begin(GameObject go, float duration, float fillAmount)
	{
		var comp = Begin<TweenFillAmount>(go, duration);
		// The start is the fill at the moment of the call, so consecutive Begin calls continue
		// from wherever the previous tween left off.
		comp.from = comp.value;
		comp.to = fillAmount;

		// With a duration of zero or less, the end is sampled and the component disabled, so the
		// fill jumps straight to fillAmount.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	public override void SetStartToCurrentValue () { from = value; }
	public override void SetEndToCurrentValue () { to = value; }
}
