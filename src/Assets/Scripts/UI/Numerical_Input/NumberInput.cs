/*
 * Numeric keypad dialog. Show stores its settings and callback in static fields and loads the
 * scene additively. Start then reads them, wires the ten digit keys and applies the default.
 * SetPricing must follow Show, which turns pricing off, and switches on a total that updates with
 * each value change. OK passes the value to the callback and Close passes -1; neither button
 * removes the dialog itself.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NumberInput : UISystem
{
    public NumberInputItem[] items;
    public UILabel icon;
    public UILabel title;
    public UILabel result;
    public UILabel priceTag;
    public UILabel priceTotal;
    public UIWidget mask;
    public UIWidget window;

    static string mIcon;
    static string mTitle;
    static long mDefaultNumber;
    static long mMaximum;
    static Delegates.Long mCallback;

    static bool mPricing;
    static Currency mCurrency;
    static long mPrice;
    /// <summary>
    /// 0 means total = price × value; any other value means total = value / price, rounded up.
    /// </summary>
    static int mPricingStructure;
    static string mPricetagString;

    long mValue;

    private void Start()
    {
        // items needs at least ten entries; key i appends digit i.
        for (int i = 0; i < 10; i++)
            items[i].Setup(i, this);

        icon.text = mIcon;
        title.text = GameUtility.Bold(mTitle);

        SetValue(mDefaultNumber);

        if (mPricing)
        {
            // A custom tag replaces the default one, whose '{0}' becomes the currency code and
            // unit price.
            priceTag.text = mPricetagString == null ?
                Localization2.GetBold("pricetag1").Replace("{0}", ":" + mCurrency.ToString().ToLower() + " " + mPrice.ToString("N0")) : mPricetagString;
        }
        else
        {
            priceTag.text = string.Empty;
            priceTotal.text = string.Empty;
        }

        TransitionIn();
    }

    private void OnDestroy()
    {
        SceneManager.UnloadSceneAsync("NumberInput");
    }

    void SetValue(long v)
    {
        mValue = v;

        // Clamped only from above. With max 50 and value 4, pressing 9 gives 49, and pressing
        // another digit gives 490, clamped to 50.
        if (mValue > mMaximum) mValue = mMaximum;

        result.text = mValue.ToString();

        if (mPricing)
        {
            // Price 30 and value 4 give 120 under structure 0, and ceil(4 / 30) = 1 otherwise; the
            // total turns red when not affordable.
            long amount = mPricingStructure == 0 ? mPrice * mValue : Mathf.CeilToInt((float)mValue / mPrice);
            bool affordable = GameUtility.Affordable(mCurrency, amount);
            priceTotal.text = GameUtility.Bold(GameUtility.ColoredString(":" + mCurrency.ToString().ToLower() + " " + amount.ToString("N0"), affordable ? Color.white : Color.red));
        }
    }

    public void Append(int digit)
    {
        SetValue(mValue * 10 + digit);
    }

    public void OnButtonClear()
    {
        SetValue(0);
    }

    public void OnButtonBackSpace()
    {
        // Integer division drops the last digit, so 123 becomes 12.
        SetValue(mValue / 10);
    }

    public void OnButtonClose()
    {
        if (mCallback != null)
        {
            mCallback(-1);
        }
    }

    public void OnButtonOK()
    {
        if (mCallback != null)
        {
            mCallback(mValue);
        }
    }

    protected override void TransitionIn()
    {
        UIAnimation.FadeInIfNecessary(mask.gameObject, 0.3f, mask.alpha);
        UIAnimation.DropIn(window.gameObject);
    }

    protected override void TransitionOut()
    {
        UIAnimation.FadeOutIfNecessary(mask.gameObject, false, 0.2f);
        UIAnimation.DropOut(window.gameObject);
        gameObject.DelayedDestroy(0.2f);
    }

    public static void Show(string title, string icon, long defaultNumber, long max, Delegates.Long callback)
    {
        mIcon = icon;
        mTitle = title;
        mDefaultNumber = defaultNumber;
        mMaximum = max;
        mCallback = callback;
        mPricing = false;

        SceneManager.LoadScene("NumberInput", LoadSceneMode.Additive);
    }

    public static void SetPricing(Currency currency, long price, int structure = 0, string tag = null)
    {
        mCurrency = currency;
        mPricing = true;
        mPrice = price;
        mPricingStructure = structure;
        mPricetagString = tag;
    }
}
