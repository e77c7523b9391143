/*
 * Renders one chest slot. SetData looks up the icon and the bold localized name from
 * Defines.ChestKinds by index, then switches the slot between an empty look and an owned look
 * based on the stack count. The empty look dims the icon to half alpha, stops the main animator,
 * enables the optional get-more animator and hides both count roots. The owned look reverses each
 * of these and fills the count label.
 */
using UnityEngine;
using Data = DataStructure;

public class ChestDisPlayItem : MonoBehaviour
{
    public UITexture chestIcon;
    public UILabel chestCnt;
    public UILabel chestname;
    public GameObject HaveRoot;
    public GameObject HaveRoot2;

    private Instance.Chest selfChest = null;
    public Animator animator;
    public Animator animatorGetMore;

    void Start()
    {
    }

    /// <summary>
    /// type indexes Defines.ChestKinds, so it must be a valid index even when chest is null; a null
    /// chest gets the same look as a stack of 0.
    /// </summary>
    public void SetData(Instance.Chest chest = null, short type = 0)
    {
        selfChest = chest;
        ABM.Bind("ui/textures", "chest_" + Defines.ChestKinds[type].ToString(), chestIcon);
        chestname.text = Localization2.GetBold("chest_" + Defines.ChestKinds[type].ToString());

        if (chest == null)
        {
            chestIcon.color = new Color32(255, 255, 255, 128);
            animator.enabled = false;
            if (animatorGetMore != null)
            {
                animatorGetMore.enabled = true;
            }
            HaveRoot.SetActive(false);
            HaveRoot2.SetActive(false);
        }
        else
        {
            if (chest.mStack == 0)
            {
                chestIcon.color = new Color32(255, 255, 255, 128);
                animator.enabled = false;
                if (animatorGetMore != null)
                {
                    animatorGetMore.enabled = true;
                }
                HaveRoot.SetActive(false);
                HaveRoot2.SetActive(false);
            }
            else if (chest.mStack < 100)
            {
                chestIcon.color = new Color32(255, 255, 255, 255);
                animator.enabled = true;
                if (animatorGetMore != null)
                {
                    animatorGetMore.enabled = false;
                }
                chestCnt.text = chest.mStack.ToString();
                HaveRoot.SetActive(true);
                HaveRoot2.SetActive(true);
            }
            else
            {
                chestIcon.color = new Color32(255, 255, 255, 255);
                animator.enabled = true;
                if (animatorGetMore != null)
                {
                    animatorGetMore.enabled = false;
                }
                // Stacks of 100 or more are capped in the label, so a stack of 250 shows "99+".
                chestCnt.text = "99+";
                HaveRoot.SetActive(true);
                HaveRoot2.SetActive(true);
            }

        }
    }

}
