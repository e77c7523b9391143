/*
 * Shows a monthly reward calendar in the additively loaded "Calendar" scene: a grid of day cells
 * ticked for marked days, and a grid of milestone rewards that unlock once the mark count reaches
 * each reward's day threshold. Start builds the cells with Setup, paints ticks with Refresh,
 * animates in and subscribes to calendar events. A redemption is sent to the server and comes back
 * as a CalendarRedeem event, which swaps that reward's tick for a redeemed marker. mTicks and
 * mRewardTicks record which cells already carry a tick, so Refresh only adds missing ones; Setup
 * clears both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DataTable;

public class CalendarPanel : UISystem
{
    /// <summary>
    /// Local position given to the redeem glow effect each time Refresh shows it.
    /// </summary>
    private readonly Vector3 RedeemButtonEffectPos = new Vector3(98.5f, -85.8f, 0.0f);

    public UIWidget mask;
    public UIWidget window;
    public UIGrid calendarGrid;
    public UIGrid rewardGrid;
    public UILabel rectifyPrice;
    public UILabel title;
    public UILabel reminder;
    public UILabel calendarDateTemplate;
    public UISprite tickTemplate;
    public UISprite tickTemplate2;
    public UISprite redeemedTemplate;
    public UIButton2 redeemButton;

    /// <summary>
    /// Created by the first Refresh that finds a redeemable reward, then toggled active instead of
    /// recreated; destroyed in TransitionOut.
    /// </summary>
    GameObject mRedeemButtonEffect = null;

    void Start()
	{
        Setup();
        Refresh(false);
        TransitionIn();

        Coroutines.Append(gameObject, Process(), "Process");

        Events.Subscribe(EventEnum.CalendarUpdate, OnCalendarUpdate);
        Events.Subscribe(EventEnum.CalendarReset, OnCalendarReset);
        Events.Subscribe<short>(EventEnum.CalendarRedeem, OnCalendarRedeem);
    }

    public void OnButtonBack()
    {
        Remove();
    }

    public void OnButtonRedeem()
    {
        // Redeems only the first reward in table order whose threshold is met and that is not yet
        // redeemed; e.g. with 7 marks, thresholds 3, 7, 15 and reward 0 already redeemed, index 1
        // is sent.
        List<RewardTable.CalendarRewardInfo> info = RewardTable.FullCalendarRewards();

        for( int i = 0; i < info.Count; ++i )
        {
            if( LocalRewards.NumCalendarMarks() >= info[i].mDays && !LocalRewards.CalendarRewardRedeemed( i ) )
            {
                ServerUtils.CalendarRewardRedeem( (short)i );

                // Stays disabled until the server's reply raises a Refresh, which enables it again
                // if another reward is still pending.
                redeemButton.isEnabled = false;

                break;
            }
        }
    }

    public void OnButtonRectify()
    {
        LocalRewards.CalendarRectify();
    }

    public void OnButtonBonusExpla()
    {
        Notification.Show(Localization2.GetBold("calendar_bonus_expla"));
    }

    void OnCalendarUpdate()
    {
	    Refresh(true);
	}

	void OnCalendarReset()
	{
	    Setup();
		Refresh(false);
	}

	/// <summary>
	/// The reward's current tick is dropped from mRewardTicks so the following Refresh, finding no
	/// entry, creates a new one, now from redeemedTemplate because the reward reports redeemed.
	/// </summary>
	void OnCalendarRedeem(short index)
    {
		UISprite tickTemplateCopy;
		if( mRewardTicks.TryGetValue( index, out tickTemplateCopy ) )
		{
		    mRewardTicks.Remove( index );

		    // Destroyed immediately so the old tick is gone before Refresh parents a new one to
		    // the same cell.
		    DestroyImmediate( tickTemplateCopy.gameObject );
		}

		Refresh( true );

	    gameObject.DelayedExecute( 0.3f, UIAnimation.RewardRedeemTextEffect );
	}

    protected override void TransitionIn()
    {
        UIAnimation.FadeInIfNecessary( mask.gameObject, 0.3f, mask.alpha );

        UIAnimation.DropIn( window.gameObject );
    }

    protected override void TransitionOut()
    {
        if( mRedeemButtonEffect != null )
            DestroyImmediate( mRedeemButtonEffect );

        UIAnimation.FadeOutIfNecessary( mask.gameObject, false, 0.2f );

        UIAnimation.DropOut( window.gameObject );

        // The delay equals the 0.2-second fade, so the scene unloads only after the panel has
        // animated out.
        gameObject.DelayedExecute( 0.2f, DumpScene );
    }

    System.Collections.IEnumerable Process()
	{
		// Waits half a second after opening before marking today.
		yield return CoroutineUtils.Wait(0.5f);

	    if( LocalRewards.CalendarMarkToday() )
	    {
	    }
	}

    /// <summary>
    /// Rebuilds the panel for the current month: destroys every tick and clears both dictionaries
    /// so the next Refresh recreates them, sets the title, labels the day cells and binds each
    /// reward cell to the table entry at the same child index.
    /// </summary>
    void Setup()
    {
        foreach( var tick in mTicks.Values )
        {
			DestroyImmediate(tick.gameObject);
        }

        mTicks.Clear();

		foreach( var tick in mRewardTicks.Values )
		{
			DestroyImmediate(tick.gameObject);
		}

		mRewardTicks.Clear();

		DateTime now = DateTime.Now;
		int days = DateTime.DaysInMonth(now.Year, now.Month);

		int index = 0;
		// The title's "{0}" is replaced with the localized name looked up as "month_" plus the
		// month number, e.g. "month_2" in February.
		title.text = Localization2.GetBold("rewards_calendar").Replace("{0}", Localization2.Get("month_" + now.Month));
		foreach( Transform cell in calendarGrid.transform )
		{
		    // A cell at position index is labelled index + 1; with this condition, in a 30-day
		    // month cells 1 to 29 get labels "2" to "30" and the other cells are left untouched.
		    if( index > 0 && index < days )
            {
				// Clears the cell first so a Setup on calendar reset does not stack a second
				// label.
				NGUITools.DestroyChildren(cell);

				var copy = ((GameObject)Instantiate( calendarDateTemplate.gameObject ));

				copy.transform.SetParent( cell, false );
				copy.GetComponent<UILabel>().text = GameUtility.Bold((index + 1).ToString());
			}

			++index;
		}

		List<RewardTable.CalendarRewardInfo> info = RewardTable.FullCalendarRewards();
		index = 0;
		foreach( Transform cell in rewardGrid.transform )
		{
			cell.GetComponent<RewardItem>().SetMailReward( info[index].mReward );
			++index;
		}
    }

    /// <summary>
    /// Both dictionaries are keyed by zero-based cell index; a key's presence means that cell
    /// already has a tick.
    /// </summary>
    Dictionary<int, UISprite> mTicks = new Dictionary<int, UISprite>();
	Dictionary<int, UISprite> mRewardTicks = new Dictionary<int, UISprite>();

    /// <summary>
    /// animatedTicks stamps newly added ticks; Start and the reset handler pass false so the
    /// initial ticks appear without animation.
    /// </summary>
    void Refresh( bool animatedTicks )
    {
		DateTime now = DateTime.Now;
		int days = DateTime.DaysInMonth(now.Year, now.Month);

		reminder.text = Localization2.GetBold("rewards_calendar_reminder").Replace("{0}", LocalRewards.NumCalendarMarks().ToString());

		int index = 0;
		foreach( Transform cell in calendarGrid.transform )
        {
            // Cell index maps to day index + 1; the ContainsKey check makes repeated Refresh calls
            // add each tick only once.
            if( !mTicks.ContainsKey( index ) && LocalRewards.CalendarMarked( index + 1 ) )
            {
                GameObject copy = ((GameObject)Instantiate( tickTemplate.gameObject ));
                copy.transform.SetParent( cell, false );

                if( animatedTicks )
                    UIAnimation.Stamp( copy, 10.0f );

                mTicks.Add( index, copy.GetComponent<UISprite>() );
            }

            ++index;

            // Stops after the month's last day, e.g. after 28 cells in a 28-day February.
            if( index >= days )
                break;
        }

		index = 0;
		List<RewardTable.CalendarRewardInfo> info = RewardTable.FullCalendarRewards();

		bool redeemable = false;
        foreach( Transform cell in rewardGrid.transform )
        {
            bool redeemed = LocalRewards.CalendarRewardRedeemed( index );
            // A reward becomes available when the total mark count reaches its mDays threshold.
            bool available = LocalRewards.NumCalendarMarks() >= info[index].mDays;
            
            if( !mRewardTicks.ContainsKey( index ) )
            {
                if( available )
                {
	                // Redeemed rewards get redeemedTemplate, available ones tickTemplate2;
	                // unavailable rewards get no entry and are checked again on the next Refresh.
	                GameObject copy = ((GameObject)Instantiate( (redeemed ? redeemedTemplate : tickTemplate2).gameObject ));
                    copy.transform.SetParent( cell, false );

	                if( animatedTicks )
		                UIAnimation.Stamp( copy, 10.0f );

                    mRewardTicks.Add( index, copy.GetComponent<UISprite>() );
                }
            }

            cell.GetComponent<UIRect>().alpha = redeemed ? 0.5f : 1.0f;

			// The redeem button is enabled when at least one reward is available but not yet
			// redeemed.
			redeemable = (redeemable || (!redeemed && available));

            ++index;
        }

		redeemButton.isEnabled = redeemable;

		if( redeemable )
        {
			if( mRedeemButtonEffect == null )
				mRedeemButtonEffect = UIEffect.Play( "reward_redeem", false, true );

			mRedeemButtonEffect.transform.localPosition = RedeemButtonEffectPos;
    		mRedeemButtonEffect.SetActive( true );
        }
        else if( mRedeemButtonEffect != null )
        {
            mRedeemButtonEffect.SetActive(false);
        }

        int rectifyCost = LocalRewards.CalendarRectifyPrice();
        rectifyPrice.text = ":gold " + GameUtility.Bold( rectifyCost.ToString() );
    }

	void DumpScene()
	{
	    DestroyImmediate( gameObject );
	    UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("Calendar");
	}

	public static void Show()
	{
		// Loaded additively; the panel's Start runs once the scene's objects exist.
		UnityEngine.SceneManagement.SceneManager.LoadScene("Calendar", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}
}
