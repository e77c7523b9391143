/*
 * Drives the crew recruit screen. A first view shows coin and stone prices and a stone free timer,
 * and a second view reveals the recruited crew cards. Show must run first: TransitionIn creates
 * mEffect, which SwitchRecruitUI toggles, and subscribes OnCrewRecruit to the CrewRecruit event. A
 * recruit button records lastType, checks funds with CheckCost and calls ServerUtils.CrewRecruit;
 * the crew list comes back through OnCrewRecruit, which starts a reveal coroutine. That coroutine
 * plays effects, places CrewRecruitItem cards and finally shows the continue buttons, priced from
 * lastType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Instance;

public class CrewRecruitPanel : MonoBehaviour
{
    //第一个zhaomuUI
	public UILabel Notice1;
	public UILabel Notice2;
    public UILabel CoinBuyOneCost;
    public UILabel CoinBuyFiveCost;
    public UILabel StoneBuyOneCost;
    public UILabel StoneBuyFiveCost;
    public GameObject CoinRemainTimeRoot;
    public GameObject StoneRemainTimeRoot;
    public UILabel CoinRemainTimeLabel;
    public UILabel StoneRemainTimeLabel;
    public GameObject CoinFreeSprite;
    public GameObject StoneFreeSprite;
    public GameObject CoinRoot;
    public GameObject StoneRoot;
    //第二个zhaomuUI
    public GameObject RecruitBtnsRoot;
	public GameObject RecruitRoot1;
    public GameObject RecruitRoot2;

    private CrewPanel parent;


    public CrewRecruitItem prefab;
    public List<CrewRecruitItem> crewRecruitItems = new List<CrewRecruitItem>();

    public GameObject crewRecuitRoot;

    public UILabel continueCostLabel;
    public UISprite continueCostSprite;

    long mStoneUnlockedTime;
    /// <summary>
    /// Seconds left until the single stone recruit is free; Update subtracts Time.deltaTime from it
    /// each frame while it is positive.
    /// </summary>
    double mStoneUnlockRemainTime;
    /// <summary>
    /// Mirrors the state set by SetStoneFree; StoneRecruitOne reads it to skip the cost check and
    /// to ask for a free recruit.
    /// </summary>
    bool bStoneOneFree;
    /// <summary>
    /// Delay between successive cards, and also the fade-in time of each card.
    /// </summary>
    public float interval;

    /// <summary>
    /// Background effect of the first view, created in TransitionIn and turned on and off with that
    /// view.
    /// </summary>
    private GameObject mEffect;

    /// <summary>
    /// Per-crew reveal effects, kept in the same order as crewRecruitItems; destroyed and cleared
    /// before each new reveal and on leaving.
    /// </summary>
    private List<GameObject> mItemEffects = new List<GameObject>();
    public enum RecruitType
    {
        TypeCoinOne = 0,
        TypeCoinFive = 1,
        TypeStoneOne = 2,
        TypeStoneFive = 3,
    }

    /// <summary>
    /// Last recruit kind chosen; it sets the continue cost shown in the second view and the request
    /// that OnButtonContinueRecuit repeats.
    /// </summary>
    private RecruitType lastType;
    // Use this for initialization
    void Start()
	{
    }

	// Update is called once per frame
	void Update()
	{

        // The countdown branch runs only while time remains. On the frame the value drops to zero
        // or below, it clears the label and marks stone as free once, and after that this block no
        // longer runs.
        if (mStoneUnlockRemainTime > 0)
        {
            mStoneUnlockRemainTime -= Time.deltaTime;
            if (mStoneUnlockRemainTime > 0)
            {
                StoneRemainTimeLabel.text = GameUtility.Bold(GameUtility.TimeStringWithColon((long)mStoneUnlockRemainTime));
                if (bStoneOneFree)
                {
                    SetStoneFree(false);
                }
            }
            else
            {
                StoneRemainTimeLabel.text = string.Empty;
                SetStoneFree(true);
            }
        }
      
        UpdateEffectActive();
       
    }

    void SetCoinFree(bool bFree)
    {
        CoinFreeSprite.SetActive(bFree);
        CoinRoot.SetActive(!bFree);
    }
    void SetStoneFree(bool bFree)
    {
        bStoneOneFree = bFree;
        StoneRemainTimeRoot.SetActive(!bFree);
        StoneFreeSprite.SetActive(bFree);
        StoneRoot.SetActive(!bFree);
    }

    /// <summary>
    /// CurrencyShortage.instance is non-null only while its popup exists, so the first-view effect
    /// and all item effects are switched off while it is open.
    /// </summary>
    void UpdateEffectActive()
    {
        if(mEffect != null) mEffect.SetActive(CurrencyShortage.instance == null);
        if (CurrencyShortage.instance != null)
        {
            foreach (GameObject e in mItemEffects)
                e.SetActive(false);
        }
    }

	private void TransitionIn()
    {
        gameObject.SetActive(true);

        SceneRoot.Hide();
        VehicleExhibition.SetVisible(false);

        UIHider.Hide(UIHider.Layer.BottomBar, true);
        UIHider.HideImmediately(UIHider.Layer.SecondaryContent, false);
        UIHider.Show(UIHider.Layer.SecondaryContent, false);
        UIHider.HideImmediately(UIHider.Layer.SecondaryContent1, false);
        UIHider.Show(UIHider.Layer.SecondaryContent1, false);

        Bokeh.SetIn();

        // Raised 60 units and stored so that SwitchRecruitUI, UpdateEffectActive and TransitionOut
        // can toggle or destroy it.
        mEffect = UIEffect.Play("crew_recruit_3", false, true);
        mEffect.transform.localPosition = new Vector3(0, 60, 0);

        // Recruit results reach the panel only through this subscription, so the requests sent by
        // the buttons show nothing until TransitionIn has run.
        Events.Subscribe<List<long>>(EventEnum.CrewRecruit, OnCrewRecruit);


    }

    /// <summary>
    /// Hides the first view and every card, then starts a reveal. Five crew go straight to
    /// StateRecruiting2 with the intro effect, and one crew goes through StateRecruiting1. Only
    /// counts of 5 and 1 start a reveal.
    /// </summary>
    void OnCrewRecruit(List<long> crewList)
    {
        SwitchRecruitUI(false,false);
        for (int i = 0; i < crewRecruitItems.Count;i++ )
        {
            crewRecruitItems[i].gameObject.SetActive(false);
        }
        if (crewList.Count == 5)
        {
            // Queued work on this object is cleared first, so a new reveal replaces any earlier
            // one that shares mItemEffects.
            Coroutines.Clear(gameObject, true);
            Coroutines.Append(gameObject, StateRecruiting2(crewList,true), "Recruiting2", 0);
        }
        else if (crewList.Count == 1)
        {
            Coroutines.Clear(gameObject, true);
            Coroutines.Append(gameObject, StateRecruiting1(crewList), "Recruiting1", 0);
        }
    }

    /// <summary>
    /// Reveal coroutine; bNeedShowFirstEffect plays the shared intro effect for 1.5 seconds before
    /// the per-crew effects.
    /// </summary>
    private IEnumerable StateRecruiting2(List<long> crewList,bool bNeedShowFirstEffect)
    {

        foreach (GameObject itemEffect in mItemEffects)
        {
            DestroyImmediate(itemEffect);
        }
        mItemEffects.Clear();
        if (bNeedShowFirstEffect)
        {
            GameObject effect = UIEffect.Play("recruit_1", true, true);
            effect.SetActive(true);
            mItemEffects.Add(effect);
            yield return CoroutineUtils.Wait(1.5f);
        }

        // Destroys the intro effect, whether it was played here or by StateRecruiting1, so
        // mItemEffects then holds only per-crew effects and index i matches crewList[i].
        foreach (GameObject itemEffect in mItemEffects)
        {
            DestroyImmediate(itemEffect);
        }
        mItemEffects.Clear();
        for (int i = 0; i < crewList.Count; i++)
        {
            Crew crew = LocalInventory.Get<Crew>((short)crewList[i]);
            GameObject Effect = null;
            switch (crew.data.mRating)
            {
                case 1:
                    Effect = UIEffect.Play("recruit_0", true, true);
                    break;
                case 2:
                    Effect = UIEffect.Play("recruit_0_1", true, true);
                    break;
                case 3:
                    Effect = UIEffect.Play("recruit_0_2", true, true);
                    break;
                case 4:
                    Effect = UIEffect.Play("recruit_0_3", true, true);
                    break;
                case 5:
                    Effect = UIEffect.Play("recruit_0_4", true, true);
                    break;
            }
            mItemEffects.Add(Effect);
        }

        for(int i=0;i<crewList.Count;i++)    
        {
            Crew crew = LocalInventory.Get<Crew>((short)crewList[i]);
            // Five cards sit 360 units apart: i = 0 to 4 gives x = -720, -360, 0, 360 and 720.
            Vector3 pos = new Vector3(-720 + (i * 360), 68, 0);
            // Reuses cards made by earlier reveals and creates only the missing ones, placing them
            // under crewRecuitRoot at unit scale.
            if (crewRecruitItems.Count>i)
            {
                crewRecruitItems[i].SetCrew(crew);
            }
            else
            {
                CrewRecruitItem item = Instantiate(prefab) as CrewRecruitItem;
                item.SetCrew(crew);
                crewRecruitItems.Add(item);
                item.gameObject.transform.parent = crewRecuitRoot.transform;
                item.gameObject.transform.localScale = Vector3.one;
            }

            if (crewList.Count == 5)
            {
                crewRecruitItems[i].gameObject.transform.localPosition = pos;
                mItemEffects[i].transform.localPosition = pos;
            }
            else
            {
                crewRecruitItems[i].gameObject.transform.localPosition = new Vector3(0, 68, 0);
                mItemEffects[i].transform.localPosition = new Vector3(0, 68, 0);
            }
            // Each card starts transparent with its effect playing, waits interval, then fades to
            // full alpha over interval, so the cards appear one by one.
            crewRecruitItems[i].GetComponent<UIWidget>().alpha = 0;
            mItemEffects[i].SetActive(true);

            yield return CoroutineUtils.Wait(interval);
            TweenAlpha.Begin(crewRecruitItems[i].gameObject, interval, 1.0f);
        }
        // The continue buttons come up only after every card is placed.
        SwitchRecruitUI(false,true);

    }

    /// <summary>
    /// Single recruit: plays the intro effect for 1.5 seconds, then appends StateRecruiting2
    /// without a second intro, and that coroutine destroys this effect.
    /// </summary>
    private IEnumerable StateRecruiting1(List<long> crewList)
    {
        foreach (GameObject itemEffect in mItemEffects)
        {
            DestroyImmediate(itemEffect);
        }
        mItemEffects.Clear();
        GameObject Effect = UIEffect.Play("recruit_1", true, true);
        mItemEffects.Add(Effect);
        Effect.SetActive(true);
        yield return CoroutineUtils.Wait(1.5f);
       Coroutines.Append(gameObject, StateRecruiting2(crewList,false), "Recruiting2", 0);

    }
    /// <summary>
    /// Cancels reveals, destroys all effects, restores the hidden layers and scene, and turns the
    /// panel off 0.2 seconds later.
    /// </summary>
    private void TransitionOut()
    {
        Coroutines.Clear(gameObject, true);
        if (mEffect)
        {
            DestroyImmediate(mEffect);
        }
        foreach (GameObject effect in mItemEffects)
        {
            DestroyImmediate(effect);
        }
        mItemEffects.Clear();
        UIHider.Hide(UIHider.Layer.SecondaryContent, false);
        UIHider.Hide(UIHider.Layer.SecondaryContent1, false);
        UIHider.Show(UIHider.Layer.BottomBar, true);

        VehicleExhibition.SetVisible(true);

        SceneRoot.Show();

        Bokeh.Lift();

        gameObject.DelayedExecute(0.2f, () =>
        {
            gameObject.SetActive(false);
        });
    }

    public void OnButtonReturn()
	{
        TransitionOut();

        parent.TransitionInForRecruit();
	}

    public void Show(CrewPanel crewPanel)
    {
        parent = crewPanel;
        TransitionIn();
        SwitchRecruitUI(true,false);
    }
    /// <summary>
    /// firstUI switches between the price view with its effect and the result view;
    /// bShowRecruitBtns controls the continue buttons on its own.
    /// </summary>
    void SwitchRecruitUI(bool firstUI,bool bShowRecruitBtns)
    {
        
		mEffect.SetActive(firstUI);
		RecruitRoot1.SetActive(firstUI);
		RecruitRoot2.SetActive(!firstUI);
		RecruitBtnsRoot.SetActive(bShowRecruitBtns);
        
        if(firstUI)
        {
            // Index 0 of the price tables is the coin price and index 1 the stone price, the same
            // split CheckCost uses.
            CoinBuyOneCost.text = Defines.RecruitPrices[0].ToString();
            StoneBuyOneCost.text = Defines.RecruitPrices[1].ToString();
            CoinBuyFiveCost.text = Defines.RecruitPricesSeries[0].ToString();
            StoneBuyFiveCost.text = Defines.RecruitPricesSeries[1].ToString();
            UpdateUI();
        }
        else
        {
            // The continue button shows the price and currency icon of the recruit kind last
            // requested.
            switch (lastType)
            {
                case RecruitType.TypeCoinFive:
                    continueCostLabel.text = Defines.RecruitPricesSeries[0].ToString();
                    continueCostSprite.spriteName = "gold";
                    break;
                case RecruitType.TypeCoinOne:
                    continueCostLabel.text = Defines.RecruitPrices[0].ToString();
                    continueCostSprite.spriteName = "gold";
                    break;
                case RecruitType.TypeStoneFive:
                    continueCostLabel.text = Defines.RecruitPricesSeries[1].ToString();
                    continueCostSprite.spriteName = "diamond";
                    break;

                case RecruitType.TypeStoneOne:
                    continueCostLabel.text = Defines.RecruitPrices[1].ToString();
                    continueCostSprite.spriteName = "diamond";
                    break;
             }
        }
    }

    void UpdateUI()
    {
        Notice1.text = string.Empty;
        // Remaining count for the notice: for example, an ensure count of 10 with 3 already
        // recorded shows 7. The rating name comes from GetColorText.
        short remain = (short)(Defines.RecruitEnsureTimes[1] - LocalAccount.Data.mRecruitEnsure[1]);
        Notice2.text = string.Format(Localization2.Get("crew_recruit_notice"), remain, GetColorText(Defines.RecruitEnsureRating[1]));


        
        // Positive while the free stone recruit is still locked; Update counts it down from here.
        mStoneUnlockRemainTime = GetUnlockLeftTime(LocalAccount.Data.mFreeRecruitTime + 172800L);

        {
            
            SetCoinFree(false);
            
        }
        
        if (mStoneUnlockedTime != 0)
        {                      
            StoneRemainTimeLabel.text = GameUtility.Bold(GameUtility.TimeStringWithColon(LocalAccount.Data.mFreeRecruitTime + 172800L));
            bStoneOneFree = false;
            SetStoneFree(false);

        }
        else
        {
            // Free view; if mStoneUnlockRemainTime is positive, the next Update switches it back
            // to the locked view.
            StoneRemainTimeLabel.text = string.Empty;
            SetStoneFree(true);
        }
      

    }

    /// <summary>
    /// Wraps the rating name in a color markup tag. Rating 1 has no color, and an unknown rating
    /// gives an empty string.
    /// </summary>
    string GetColorText(short rating)
    {
        string str=string.Empty;
        switch (rating)
        {
            case 1:
                str = Localization2.Get("crew_white");
                break;
            case 2:
                str="[76DF80]"+Localization2.Get("crew_green")+"[-]";
                break;
            case 3:
                str="[52caff]"+Localization2.Get("crew_blue")+"[-]";
                break;
            case 4:
                str="[9071f6]"+Localization2.Get("crew_purple")+"[-]";
                break;
            case 5:
                str="[f2a65b]"+Localization2.Get("crew_orange")+"[-]";
                break;
        }
        return str;
    }
    /// <summary>
    /// Seconds from Timer.sysTime to UnLockTime; this is zero or negative once that time has
    /// passed, so Update's countdown does not start.
    /// </summary>
    public long GetUnlockLeftTime(long UnLockTime)
    {
        return UnLockTime - Timer.sysTime;
    }

    // button events
    public void CoinRecruitOne()
    {
        // lastType is set before the funds check, so the continue view and the retry use this kind
        // even when the check fails.
        lastType = RecruitType.TypeCoinOne;
        // The first argument picks coin (0) or stone (1), and the second picks single (0) or five
        // (1).
        if(CheckCost(lastType))
		    ServerUtils.CrewRecruit(0, 0, false);
    }

    public void CoinRecruitFive()
    {
        lastType = RecruitType.TypeCoinFive;
        if(CheckCost(lastType))
		    ServerUtils.CrewRecruit(0, 1, false);
    }

    public void StoneRecruitOne()
    {
        lastType = RecruitType.TypeStoneOne;
        // A free single stone recruit skips the diamond check and passes the free flag to the
        // server.
        if (bStoneOneFree || CheckCost(lastType))
        {
            ServerUtils.CrewRecruit(1, 0, bStoneOneFree);
        }
    }

    public void StoneRecruitFive()
    {
        lastType = RecruitType.TypeStoneFive;
        if(CheckCost(lastType))
		    ServerUtils.CrewRecruit(1, 1, false);
    }

    public void OnButtonContinueRecuit()
    {
        // Returns to the first view before the request, so the result view closes even when funds
        // are short.
        SwitchRecruitUI(true,false);
        switch (lastType)
        {
            case RecruitType.TypeCoinOne:
                if (CheckCost(lastType))
                    ServerUtils.CrewRecruit(0, 0, false);
                break;
            case RecruitType.TypeCoinFive:
                if (CheckCost(lastType))
                    ServerUtils.CrewRecruit(0, 1, false);
                break;
            case RecruitType.TypeStoneOne:
                if (CheckCost(lastType))
                    ServerUtils.CrewRecruit(1, 0, false);
                break;
            case RecruitType.TypeStoneFive:
                if (CheckCost(lastType))
                    ServerUtils.CrewRecruit(1, 1, false);
                break;
        }

    }
    /// <summary>
    /// Compares gold or diamonds with the matching price; if short, it opens the CurrencyShortage
    /// popup and returns false. An unknown type returns false without a popup.
    /// </summary>
    bool CheckCost(RecruitType type)
    {
        switch (type)
        {
            case RecruitType.TypeCoinOne:

                if (LocalAccount.Data.mGold < Defines.RecruitPrices[0])
                {
                    CurrencyShortage.Show(CurrencyShortage.CurrencyType.Gold);
					return false;
				}
                else
                {

					return true;
				}
            case RecruitType.TypeCoinFive:
                if (LocalAccount.Data.mGold < Defines.RecruitPricesSeries[0])
                {
                    CurrencyShortage.Show(CurrencyShortage.CurrencyType.Gold);
					return false;
				}
                else
                {
					return true;
				}
            case RecruitType.TypeStoneOne:
                
                if (LocalAccount.Data.mDiamond < Defines.RecruitPrices[1])
                {
                    CurrencyShortage.Show(CurrencyShortage.CurrencyType.Diamond);
					return false;
				}
                else
                {
					return true;
				}
            case RecruitType.TypeStoneFive:
                if (LocalAccount.Data.mDiamond < Defines.RecruitPricesSeries[1])
                {
                    CurrencyShortage.Show(CurrencyShortage.CurrencyType.Diamond);
					return false;
				}
                else
                {
					return true;
				}
        }
        return false;
    }
    public void OnButtonContinueClose()
    {
        SwitchRecruitUI(true,false);
    }


    /// <summary>
    /// Destroys any effects still held if the panel is destroyed without going through
    /// TransitionOut.
    /// </summary>
    void OnDestroy()
    {
        if (mEffect != null)
        {
            DestroyImmediate(mEffect);
            mEffect = null;
        }
        foreach (GameObject itemEffect in mItemEffects)
        {
            DestroyImmediate(itemEffect);
        }
        mItemEffects.Clear();
    }

}
