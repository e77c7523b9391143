/*
 * Sums the stacks of every kind in Defines.ChestKinds on the lobby chest button, refreshing at
 * Start and on each chest update event. Pressing the button opens ChestDisplay.
 */
using UnityEngine;

public class ChestItem : MonoBehaviour
{
    public UILabel RemainCnt;
    public GameObject ChestObj;

    public UISprite ChestSprite;
    private long chestCnt;


    public Animator animator;
    public GameObject spot;

    void Start()
    {
        RefreshChestUI();

        Events.Subscribe(EventEnum.ChestUpdate, RefreshChestUI);
    }

    private void RefreshChestUI()
    {
        chestCnt = 0;
        for (int i = 0; i < Defines.ChestKinds.Length; i++)
        {
            Instance.Chest chest = LocalInventory.GetChestByKind(Defines.ChestKinds[i]);
            if (chest != null)
            {
                chestCnt += chest.mStack;
            }
        }

        // A positive total shows the count, capped as "99+" from 100, along with the full sprite,
        // the animation and the spot. A total of 0 shows the empty sprite with no animation or
        // spot and leaves the label text unchanged.
        if (chestCnt > 0)
        {
            if (chestCnt < 100)
            {
                RemainCnt.text = chestCnt.ToString();
            }
            else
            {
                RemainCnt.text = "99+";
            }
            ChestSprite.spriteName = "lobby1_chest";
            animator.enabled = true;
            spot.SetActive(true);
        }
        else
        {
            animator.enabled = false;
            ChestSprite.spriteName = "lobby1_chest_empty";
            spot.SetActive(false);
        }
    }

    public void OnButtonChest()
    {
        ChestDisplay.Show();
    }
}
