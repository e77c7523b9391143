/*
 * Step-by-step reveal of chest rewards driven by a state machine in the static currentState.
 * SetRewardData builds divider marks on the progress bar and one reward item per entry. Each
 * NextStep call acts on the current state and may advance it. OnTweenFinish advances states that
 * wait for an animation. The progress bar fills by one reward's share per step until all are
 * shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChestTween : MonoBehaviour {

    public enum TweenState
    {
        TweenNone = 0,
        TweenTopIn,
        TweenHorizitonIn,

        TweenShowStep,

        TweenShowAll,
        TweenShowAll2,
		TweenShowingAll,

        TweenOut
    }

    public GameObject TweenRoot;
    /// <summary>
    /// Static, so every ChestTween shares one state; states before TweenShowStep are set from
    /// outside this class.
    /// </summary>
    public static TweenState currentState = TweenState.TweenNone;
    public TweenPosition TopTween;
    public TweenPosition PercentTween;
    public UIProgressBar PercentProgressBar;
    public TweenPosition LabelTweenPos;
    public UILabel RemainLabel1;
    public UILabel RemainLabel2;
    public TweenScale RemainLabelTween;
    public UILabel RemainLabel3;
    public TweenPosition RewardTitleTween;
    public TweenPosition RewardPanelTween;
    public UIGrid AllItemRoot;
    public GameObject ChestSplitSprite;
    public GameObject ReturnBtn;

    /// <summary>
    /// Floats so the progress fractions below divide without integer truncation.
    /// </summary>
    private float rewardCnt = 0;
    private float remainCnt = 0;

    public GameObject ChestItem;
    List<GameObject> splitList = new List<GameObject>();
    List<GameObject> Items = new List<GameObject>();
    
    void Start ()
    {
	    
	}
	
	void Update () {
	
	}

    /// <summary>
    /// Old dividers and items are destroyed before rebuilding, so calling this again replaces the
    /// previous rewards.
    /// </summary>
    public void SetRewardData(List<DataStructure.Reward> rewardList, List<short> substitutes)
    {
        rewardCnt = rewardList.Count;
        remainCnt = rewardList.Count;

        for (int i = 0; i < splitList.Count; ++i)
        {
            if (splitList[i] != null)
            {
                GameObject.DestroyImmediate(splitList[i]);
            }
        }
        splitList.Clear();

        for (int i = 0; i < Items.Count; ++i)
        {
            if (Items[i] != null)
            {
                GameObject.DestroyImmediate(Items[i]);
            }
        }
        Items.Clear();

        // Dividers split a 2000-wide bar spanning -1000 to 1000 into rewardCnt parts; 4 rewards
        // give marks at -500, 0 and 500.
        for (int i = 1; i < rewardCnt; ++i )
        {
            GameObject obj = GameObject.Instantiate(ChestSplitSprite);
            obj.transform.parent = PercentTween.gameObject.transform;
            obj.transform.localScale = Vector3.one;
            obj.SetActive(true);
            obj.transform.localPosition = new Vector3(-1000f + (i * 2000f / rewardCnt), 0, 0);
            splitList.Add(obj);
        }

        for ( int i = 0; i < rewardCnt; ++i )
        {
            GameObject obj = GameObject.Instantiate(ChestItem);
            if (rewardList[i].mType == RewardType.Staff || rewardList[i].mType == 0)
            {
                obj.GetComponent<RewardItem>().SetMailReward(rewardList[i]);
            }
			else
			{
				obj.GetComponent<RewardItem>().SetMailReward(rewardList[i]);
			}
            obj.transform.parent = AllItemRoot.transform ;
            obj.transform.localScale = Vector3.one;
            obj.SetActive(true);
            Items.Add(obj);
        }
        // Makes the grid lay out the new items.
        AllItemRoot.repositionNow = true;
    }

    public void SetStateForShow2()
    {
    }

    /// <summary>
    /// Advances one stage per call; TweenNone and TweenOut ignore it.
    /// </summary>
    public void NextStep()
    {
        switch ( currentState )
        {
            case TweenState.TweenNone:
                break;
            case TweenState.TweenTopIn:
                ReturnBtn.SetActive(false);
                TweenRoot.SetActive(true);
                currentState = TweenState.TweenShowStep;
                break;
            case TweenState.TweenShowStep:
                // Snaps the top, bar and label to their resting positions in case a tween was
                // still running.
                TopTween.transform.localPosition = new Vector3(0, 502, 0);
                PercentTween.transform.localPosition = new Vector3(0, 442, 0);
                LabelTweenPos.transform.localPosition = new Vector3(0, 498, 0);
               
                remainCnt--;

				// With 4 rewards, the first step leaves remainCnt at 3, from 0 and to 0.25, and
				// the value is set at once. The next step animates from 0.25 to 0.5 over 0.2666 s.
				float from = (rewardCnt - remainCnt - 1) / rewardCnt;
				float to = (rewardCnt - remainCnt) / rewardCnt;
				if(remainCnt == rewardCnt-1)
				{
					PercentProgressBar.value = to;
				}
				else
				{
					this.gameObject.Begin(
						()=>{ return from;},
						(x)=>{ PercentProgressBar.value = x;},
						to,
						0.2666f
						);
				}
				
                if (remainCnt <= 0)
                {
                    currentState = TweenState.TweenOut;
                }
                break;
            // Slides the bar and top 2048 to the left and the label to x = 1200, then waits for
            // TweenShowAll2.
            case TweenState.TweenShowAll:
                {
                    PercentTween.from = new Vector3(0, 442, 0);
                    PercentTween.to = new Vector3(-2048, 442, 0);
                    PercentTween.duration = 0.4f;
                    PercentTween.ResetToBeginning();
                    PercentTween.PlayForward();

                    TopTween.from = new Vector3(0, 502, 0);
                    TopTween.to = new Vector3(-2048, 502, 0);
                    TopTween.duration = 0.4f;
                    TopTween.ResetToBeginning();
                    TopTween.PlayForward();
                    
                    LabelTweenPos.from = new Vector3(0, 498, 0);
                    LabelTweenPos.to = new Vector3(1200, 498, 0);
                    LabelTweenPos.duration = 0.4f;
                    LabelTweenPos.ResetToBeginning();
                    LabelTweenPos.PlayForward();
                    

                    currentState = TweenState.TweenShowAll2;
                    break;
                }
            // Reached from NextStep or from OnTweenFinish, and slides the reward title and panel
            // in over 0.333 s.
            case TweenState.TweenShowAll2:
                {
                    currentState = TweenState.TweenShowingAll;

                    RewardTitleTween.from = new Vector3(1300, 260, 0);
                    RewardTitleTween.to = new Vector3(20, 260, 0);
                    RewardTitleTween.duration = 0.333f;
                    RewardTitleTween.ResetToBeginning();
                    RewardTitleTween.PlayForward();

                    RewardPanelTween.from = new Vector3(-2400, 145, 0);
                    RewardPanelTween.to = new Vector3(0, 145, 0);
                    RewardPanelTween.duration = 0.333f;
                    RewardPanelTween.ResetToBeginning();
                    RewardPanelTween.PlayForward();
                    break;
                }
            // A further step during the slide-in stops both tweens and snaps them to their end
            // positions.
            case TweenState.TweenShowingAll:
                {
                    RewardTitleTween.enabled = false;
                    RewardPanelTween.enabled = false;

                    RewardTitleTween.gameObject.transform.localPosition = new Vector3(20, 260, 0);
                    RewardPanelTween.gameObject.transform.localPosition = new Vector3(0, 145, 0);

                    currentState = TweenState.TweenOut;
                    break;
                }
            case TweenState.TweenOut:
                break;
        }
        
    }

    public void OnTweenFinish()
    {
        switch ( currentState )
        {
            case TweenState.TweenTopIn:
                break;
            case TweenState.TweenHorizitonIn:
                // Waits 0.066 s before calling NextStep.
                this.gameObject.DelayedExecute(0.066f, ()=>{ NextStep();});
                break;
            case TweenState.TweenShowStep:
                break;
            case TweenState.TweenShowAll:
                break;

            case TweenState.TweenShowAll2:
                NextStep();
                break;
            case TweenState.TweenShowingAll:
                currentState = TweenState.TweenOut;
                break;
            case TweenState.TweenOut:
                break;
        }
        
    }

    /// <summary>
    /// Pulses the counter and shows remainCnt - 1 over the total; with 4 of 4 remaining it reads 3
    /// / 4.
    /// </summary>
    public void TickNumber()
    {
        RemainLabelTween.ResetToBeginning();
        RemainLabelTween.PlayForward();
        RemainLabel1.text = Localization2.GetItalic("chest_remaincnt");
        RemainLabel2.text = GameUtility.Italic((remainCnt-1).ToString());
        RemainLabel3.text ="/[b][i]" + rewardCnt.ToString();
    }
}
