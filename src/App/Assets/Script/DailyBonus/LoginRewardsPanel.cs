/*
 * Login reward panel in the "LoginRewards" scene. Start hides the mask and moves the window 2048
 * units up, and Process waits until tutorials are completed and the level loader is removed before
 * dropping the window in, binding rewards and stamping ticks. Reward i counts as redeemed when
 * loginLastRedeemed exceeds i and as available when loginCount reaches its mDays; mRewardTicks
 * records which cells already hold a tick. mLastRedeemed lets OnLoginRewardsUpdate tell a real
 * redemption from any other update.
 */
using UnityEngine;
using System.Collections.Generic;
using DataTable;

public class LoginRewardsPanel : UISystem
{
    private readonly Vector3 RedeemButtonEffectPos = new Vector3(98.5f, -85.8f, 0.0f);

    public UIWidget mask;
    public UIWidget window;
    public UIGrid rewardGrid;
    public UISprite tickTemplate;
    public UISprite redeemedTemplate;
    public UIButton2 redeemButton;

    GameObject mRedeemButtonEffect = null;
    /// <summary>
    /// Last seen loginLastRedeemed; after a redemption it is the index of the reward just redeemed,
    /// e.g. 2 before and 3 after means cell 2 changed.
    /// </summary>
    int mLastRedeemed;

    void Start()
    {
        mask.alpha = 0.0f;

        Vector3 rootPos = window.transform.localPosition;
        rootPos.y += 2048.0f;
        window.transform.localPosition = rootPos;

        Coroutines.Append(gameObject, Process(), "Process");

        mLastRedeemed = LocalRewards.loginLastRedeemed;
    }


    public void OnButtonBack()
    {
        Remove();
    }

    public void OnButtonRedeem()
    {
        // Stays disabled until a reply refreshes the panel.
        ServerUtils.LoginRewardRedeem();
        redeemButton.isEnabled = false;
    }

    void OnLoginRewardsUpdate()
    {
        bool actuallyRedeemed = (mLastRedeemed != LocalRewards.loginLastRedeemed);

        if(actuallyRedeemed)
        {
            UISprite tickTemplateCopy;
            // With mLastRedeemed 2, the tick on cell 2 is removed so Refresh recreates it from
            // redeemedTemplate.
            if (mRewardTicks.TryGetValue(mLastRedeemed, out tickTemplateCopy))
            {
                mRewardTicks.Remove(mLastRedeemed);

                DestroyImmediate(tickTemplateCopy.gameObject);
            }
            mLastRedeemed = LocalRewards.loginLastRedeemed;
        }

        Refresh(false);

        if (actuallyRedeemed)
        {
            gameObject.DelayedExecute(0.3f, UIAnimation.RewardRedeemTextEffect);
        }
    }

    System.Collections.IEnumerable Process()
    {
        // Checks once per frame until both conditions hold.
        while (!Tutorials.completed || !LevelLoader.removed)
            yield return 0;

        // Undoes the 2048-unit offset from Start before the drop-in animation.
        window.transform.localPosition = Vector3.zero;

        TransitionIn();

        Setup();

        yield return CoroutineUtils.Wait(0.2f);
        Refresh(true);
        yield return CoroutineUtils.Wait(0.5f);
    }

    /// <summary>
    /// Activates a tick hidden by Refresh and stamps it, then holds for 0.15 seconds.
    /// </summary>
    System.Collections.IEnumerable Stamp(GameObject tick)
    {
        tick.SetActive(true);

        UIAnimation.Stamp(tick, 10.0f);

        yield return CoroutineUtils.Wait(0.15f);
    }

    void Setup()
    {
		foreach( var tick in mRewardTicks.Values )
		{
			DestroyImmediate(tick.gameObject);
		}

		mRewardTicks.Clear();

		List<RewardTable.LoginRewardInfo> info = RewardTable.FullLoginRewards();
		int index = 0;

		foreach( Transform cell in rewardGrid.transform )
		{
			cell.GetComponent<RewardItem>().SetMailReward( info[index].mReward );
			++index;
		}
    }

	Dictionary<int, UISprite> mRewardTicks = new Dictionary<int, UISprite>();

    /// <summary>
    /// While initializing, ticks of rewards already redeemed appear at once; every other new tick
    /// starts hidden and is stamped in.
    /// </summary>
    void Refresh( bool initializing )
    {
        int index = 0;

		List<RewardTable.LoginRewardInfo> info = RewardTable.FullLoginRewards();
		bool redeemable = false;
        foreach( Transform cell in rewardGrid.transform )
        {
            // E.g. loginLastRedeemed 3 marks cells 0 to 2 as redeemed.
            bool redeemed = LocalRewards.loginLastRedeemed > index;
            bool available = LocalRewards.loginCount >= info[index].mDays;
            
            if( !mRewardTicks.ContainsKey( index ) )
            {
                if( available )
                {
	                GameObject copy = ((GameObject)Instantiate( (redeemed ? redeemedTemplate : tickTemplate).gameObject ));
                    copy.transform.SetParent( cell, false );

	                // E.g. during the first Refresh a redeemed reward's marker shows directly,
	                // while an available, unredeemed one is stamped; in later refreshes every new
	                // tick is stamped.
	                if( !redeemed || !initializing )
	                {
		                copy.SetActive(false);
		                Coroutines.Append(gameObject, Stamp(copy), "Stamp");
	                }

                    mRewardTicks.Add( index, copy.GetComponent<UISprite>() );
                }
            }

            cell.GetComponent<UIRect>().alpha = redeemed ? 0.5f : 1.0f;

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
    }

    protected override void TransitionIn()
    {
        // Fades to 0.7 since Start set the mask alpha to 0.
        UIAnimation.FadeInIfNecessary(mask.gameObject, 0.3f, 0.7f);
        
        UIAnimation.DropIn(window.gameObject);
    }

    protected override void TransitionOut()
    {
        if (mRedeemButtonEffect != null)
            DestroyImmediate(mRedeemButtonEffect);

        UIAnimation.FadeOutIfNecessary( mask.gameObject, false, 0.2f );

        UIAnimation.DropOut( window.gameObject );

        gameObject.DelayedExecute( 0.2f, DumpScene );
    }

	void DumpScene()
	{
	    DestroyImmediate( gameObject );
	    UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("LoginRewards");
	}

	public static void Show()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("LoginRewards", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}
}
