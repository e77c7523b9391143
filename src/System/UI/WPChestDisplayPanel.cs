/*
 * Shows the rewards from opening a chest and lets the player open another one. The static Show
 * method stores the reward list and a batch flag. On the first call it loads the "WPChestDisplay"
 * scene additively, and that scene's Start plays the reveal with an intro effect. On later calls,
 * while a panel still exists, it replays the reveal without the intro. ShowItems cancels any
 * running reveal and queues StateShow. StateShow updates the "open more" price label, clears old
 * effects and then reveals one pooled RewardItem per reward with staggered fades. The open-more
 * button checks tickets against the same price before asking the server to open again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WPChestDisplayPanel : UISystem
{
    private static WPChestDisplayPanel mInstance = null;
    /// <summary>
    /// Static so the list filled by Show is already there when the newly loaded scene's Start calls
    /// TransitionIn; it is cleared and refilled on every Show.
    /// </summary>
    private static List<DataStructure.Reward> mRewards = new List<DataStructure.Reward>();
    /// <summary>
    /// True when more than one reward was given; it picks index 1 of Defines.WPChestPrice, the
    /// batch label key and the open count sent to the server.
    /// </summary>
    private static bool mBatch = false;

    public static WPChestDisplayPanel instance
    {
        get { return mInstance; }
    }

    public GameObject itemPrefab;
    public Transform itemsRoot;
    public UIGrid itemsGrid;
    public UISprite openBtnSprite;
    public UILabel openLabel;
    public UILabel openPrice;
    public UILabel wpticketsLabel;
    /// <summary>
    /// Pool of reward items reused across shows; it only grows when a show has more rewards than
    /// any earlier one.
    /// </summary>
    List<RewardItem> mItems = new List<RewardItem>();
    List<GameObject> mItemEffects = new List<GameObject>();
    bool mJumpClicked = false;
    public GameObject ScaleRoot;

    // Use this for initialization
    void Start()
    {
        mInstance = this;
        TransitionIn();
    }

    void OnDestroy()
    {
        // Destroying the panel also unloads the additive scene that Show loaded.
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("WPChestDisplay");
        mInstance = null;
    }

    protected override void TransitionIn()
    {
        ShowItems(true);
    }

    protected override void TransitionOut()
    {
        foreach (var e in mItemEffects)
        {
            UnityEngine.Object.DestroyImmediate(e);
        }

        mItemEffects.Clear();
        UnityEngine.Object.Destroy(gameObject);
    }

    public static void Show(List<DataStructure.Reward> rewards)
    {
        // The rewards are copied into the static list rather than keeping the caller's list.
        WPChestDisplayPanel.mRewards.Clear();
        WPChestDisplayPanel.mRewards.AddRange(rewards);
        WPChestDisplayPanel.mBatch = (rewards.Count > 1);

        // Only the first show, through Start, passes opening as true; a live panel replays with
        // opening false, so the intro effect is skipped.
        if (mInstance == null)
            UnityEngine.SceneManagement.SceneManager.LoadScene("WPChestDisplay", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        else
            mInstance.ShowItems(false);
    }

    #region ==== Logic ====

    private void ShowItems(bool opening)
    {
        // Clearing first stops a reveal that is still running, so two StateShow sequences never
        // drive the same items at once.
        Coroutines.Clear(gameObject, true);
        Coroutines.Append(gameObject, StateShow(opening, mRewards), "Recruiting");
    }

    IEnumerable StateShow(bool opening, List<DataStructure.Reward> rewards)
    {
	    // For example, with mBatch true the price is WPChestPrice[1], shown red when the account's
	    // tickets are below it and white otherwise, using "[RRGGBBAA]text[-]" color markup.
	    int price = Defines.WPChestPrice[mBatch ? 1 : 0];
	    string colorRed = "D52728FF";
		string colorwhite = "FFFFFFFF";
		openLabel.text = Localization2.GetBold(mBatch ? "wpstore_open_box_batch_more" : "wpstore_open_box_more");
	    openPrice.text = string.Format("[{0}]{1}[-]", LocalAccount.Data.mTicket < price ? colorRed : colorwhite, price);
		wpticketsLabel.gameObject.SetActive(false);
        // Hide every pooled item from the previous show; the reveal loop reactivates only as many
        // as there are rewards.
        foreach (var item in mItems)
        {
            item.gameObject.SetActive(false);
        }

        foreach (var e in mItemEffects)
        {
            UnityEngine.Object.DestroyImmediate(e);
        }

        mItemEffects.Clear();

        mJumpClicked = false;

        if (opening)
        {
            GameObject effect = UIEffect.Play("recruit_1", true);
            effect.SetActive(true);
            mItemEffects.Add(effect);
            yield return CoroutineUtils.WaitOrJump(1.5f, mJumpClicked);
        }

        foreach (var e in mItemEffects)
        {
            UnityEngine.Object.DestroyImmediate(e);
        }

        mItemEffects.Clear();

        // One effect is created per reward up front, so mItemEffects[i] lines up with reward i in
        // the next loop.
        for (int i = 0; i < rewards.Count; ++i)
        {
            string key = "chest_item_b";

            GameObject effect = UIEffect.Play(key, true);
			mItemEffects.Add(effect);
        }

        for (int i = 0; i < rewards.Count; i++)
        {
            RewardItem item;

            // Reuse pooled item i if it exists, otherwise instantiate one; since i rises by one
            // each pass, a new item lands at index i, so mItems[i] below is the item just set up.
            if (mItems.Count > 0 && i < mItems.Count)
            {
                item = mItems[i];
            }
            else
            {
                item = UnityEngine.Object.Instantiate(itemPrefab).GetComponent<RewardItem>();
                mItems.Add(item);
            }

			item.SetMailReward(rewards[i]);
            item.gameObject.transform.parent = itemsRoot;
            item.gameObject.transform.localScale = Vector3.one;
			itemsGrid.Reposition();

			// The effect sits 98 units up, scaled by ScaleRoot's x scale; a scale of 0.5 gives y =
			// 49.
			mItemEffects[i].transform.localPosition = new Vector3(0, 98.0f,0) * ScaleRoot.transform.localScale.x  ;

            mItems[i].gameObject.SetActive(true);
            // Each item starts fully transparent, waits 0.3 s, then fades to alpha 1 over 0.3 s,
            // so items appear one after another.
            mItems[i].GetComponent<UIWidget>().alpha = 0;
            mItemEffects[i].SetActive(true);
		    // Shows the total reward count, e.g. ":wp +5" for five rewards.
		    wpticketsLabel.text = ":wp +" + rewards.Count;
		    wpticketsLabel.gameObject.SetActive(true);
			yield return CoroutineUtils.Wait(0.3f);
			TweenAlpha.Begin(mItems[i].gameObject, 0.3f, 1.0f);
        }

    }

    public void OnButtonOpenMoreOrGetMore()
    {
        // Same price lookup as StateShow, so the red price display and this check agree.
        int price = Defines.WPChestPrice[mBatch ? 1 : 0];

        if (LocalAccount.Data.mTicket < price)
        {
			CurrencyShortage.Show(CurrencyShortage.CurrencyType.Ticket);
            return;
        }

        // The server is sent 1 for a batch open and 0 for a single one.
        short openCount = mBatch ? (short)1 : (short)0;
        ServerUtils.WPChestOpen(openCount);
    }

    #endregion

    public void OnBtnBackClick()
    {
        Remove();
    }

}
