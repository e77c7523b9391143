/*
 * Holds a cost split across currencies, applies a discount multiplier to it, checks it against the
 * local account's balances and renders it as a price-tag string. Amounts live in one array indexed
 * by the Currency enum, with Currency.Length as its size. Affordability checks and displayed
 * prices all go through GetDiscounted, so a changed discount affects both at once.
 */
using UnityEngine;

public class Price
{	
    /// <summary>
    /// Multiplier applied to every amount: 1 means full price, and 0.8 means 20% off.
    /// </summary>
    private float mDiscount = 1f;
    private long[] mAmounts = new long[(int)Currency.Length];

    public Price()
    {
        for (int i = 0; i < (int)Currency.Length; ++i)
        {
            mAmounts[i] = 0;
        }
    }

    public Price( Currency currency, long amount )
    {
		for( int i = 0; i < (int)Currency.Length; ++i )
		{
			if( i == (int)currency )
			{
                mAmounts[i] = amount;
			}
			else
			{
                mAmounts[i] = 0L;
			}
		}
    }

    public void Add( Currency currency, long amount )
    {
        if ( (int)currency >= 0 && (int)currency < (int)Currency.Length )
		{
			// Amounts accumulate, so two Add calls for gold of 100 and 50 give 150. Out-of-range
			// currencies are skipped instead of throwing.
			mAmounts[(int)currency] += amount;
		}
    }

    public float discount
    {
        get
        {
            return mDiscount;
        }
        set
        {
            mDiscount = value;
        }
    }

    public long Get( Currency currency )
    {
        return mAmounts[(int)currency];
    }

    public bool Affordable()
    {
        if (LocalAccount.Data.mGold < GetDiscounted( Currency.Gold ))
            return false;
        if (LocalAccount.Data.mDiamond < GetDiscounted( Currency.Diamond ))
            return false;
        if (LocalAccount.Data.mTicket < GetDiscounted( Currency.Ticket ))
            return false;

        return true;
    }

    public string UnaffordableString()
    {
        // Diamond is checked before gold, so when both fall short the message names diamond. When
        // neither falls short, it returns an empty string.
        if (LocalAccount.Data.mDiamond < GetDiscounted( Currency.Diamond ))
		{
            return Localization2.Get( "notification_unaffordable" ).Replace( "{0}", Localization2.Get( "diamond" ) );
        }
		
		if (LocalAccount.Data.mGold < GetDiscounted( Currency.Gold ))
		{
			return Localization2.Get( "notification_unaffordable" ).Replace( "{0}", Localization2.Get( "gold" ) );
		}

		return string.Empty;
    }

    public bool Zero()
    {
        for (int i = 0; i < (int)Currency.Length; ++i)
            if (mAmounts[i] > 0L)
                return false;

        return true;
	}
	
	public string PriceTagString(bool showDiscount = false)
	{
		string value = string.Empty;
		
		// A discount of 0.999 or above counts as none, so no struck-through original price is
		// shown.
		if (showDiscount && mDiscount < 0.999f)
		{
			// The undiscounted amounts go inside [s]...[/s] in the order tickets, diamond, gold.
			// For example, 1000 gold at 0.8 renders as "[s]:gold1,000[/s] :gold800", with digit
			// grouping set by the "N0" format's culture.
			value += "[s]";
			if ( mAmounts[(int)Currency.Ticket] > 0L )
				value += ":tickets" + mAmounts[(int)Currency.Ticket].ToString("N0");
			if ( mAmounts[(int)Currency.Diamond] > 0L )
				value += ":diamond" + mAmounts[(int)Currency.Diamond].ToString("N0");
			if ( mAmounts[(int)Currency.Gold] > 0L )
				value += ":gold" + mAmounts[(int)Currency.Gold].ToString("N0");
			value += "[/s] ";
		}
		
        if ( Zero() )
		{
			// An all-zero price still shows a gold tag, so the label is never empty.
			value += ":gold 0";
		}
		else
		{
			if ( mAmounts[(int)Currency.Ticket] > 0L )
				value += ":tickets" + GetDiscounted(Currency.Ticket).ToString("N0");
			if ( mAmounts[(int)Currency.Diamond] > 0L )
				value += ":diamond" + GetDiscounted(Currency.Diamond).ToString("N0");
			if ( mAmounts[(int)Currency.Gold] > 0L )
				value += ":gold" + GetDiscounted(Currency.Gold).ToString("N0");
		}
		
		return value;
	}

	private long GetDiscounted( Currency currency )
	{
		// The result is rounded up: 99 at 0.5 is 49.5, which becomes 50. A positive amount under a
		// positive discount therefore never drops to 0.
		return (long)Mathf.CeilToInt(mAmounts[(int)currency] * mDiscount);		
	}
}
