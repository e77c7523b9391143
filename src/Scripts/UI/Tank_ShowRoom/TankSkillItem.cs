/*
 * Shows one tank ability as an icon with optional lock and video markers, and gives its name,
 * cooldown and description to the caller. Selection is kept in GameObject names: a clicked item is
 * renamed to a ClickedTankSkillItem(Clone) name with slot 1, 2 or 3 chosen by ability kind.
 * OnSkillClick looks up those names with GameObject.Find to decide which names to swap. After
 * renaming, it calls onItemClick and, when a player instance exists, passes the vehicle and
 * ability to the video player.
 */
using UnityEngine;
using System;

public class TankSkillItem : MonoBehaviour
{
    public UISprite frame;
    public UISprite icon;
    public UISprite iconPlaySmall;

    private Instance.Vehicle mVehicle;
    public AbilityBase mAbility;
    public GameObject TipBtn;
    public UISprite lockSprite;
    public bool bselfFromMastery = false;

    public Action<TankSkillItem> onItemClick;

    public void SetData(Instance.Vehicle vehicle, AbilityBase ability, bool bIsFromMatery, bool bLocked)
    {
        bselfFromMastery = bIsFromMatery;

        // Only mastery skills can appear locked: locked ones get a cyan tint and the lock sprite,
        // and every other case resets the icon to white with the lock hidden.
        if (bIsFromMatery)
        {
            if (bLocked)
            {
                icon.color = new Color(0, 1f, 1f);
                lockSprite.gameObject.SetActive(true);
            }
            else
            {
                icon.color = Color.white;
                lockSprite.gameObject.SetActive(false);
            }
        }
        else
        {
            lockSprite.gameObject.SetActive(false);
            icon.color = Color.white;
        }

        mAbility = ability;
        mVehicle = vehicle;

        // A null ability hides the icon and returns early, so iconPlaySmall and the sprite name
        // keep their previous state.
        if (null == ability)
        {
            icon.gameObject.SetActive(false);
            return;
        }

        // Variant 0 gives ability_<kind>, and any other variant gives ability_<kind>_<variant>;
        // for example, kind 2101 with variant 2 becomes ability_2101_2.
        if (ability.variant == 0)
        {
            icon.spriteName = "ability_" + ability.kind;
        }
        else
        {
            icon.spriteName = "ability_" + ability.kind + "_" + ability.variant;
        }

        // Kinds 3000 to 3999 never show the play marker; all other kinds show it only when
        // Defines.PlayVideo is set.
        if (mAbility.kind >= 3000 && mAbility.kind < 4000)
        {
            iconPlaySmall.gameObject.SetActive(false);
        }
        else
        {
            if (Defines.PlayVideo)
            {
                iconPlaySmall.gameObject.SetActive(true);
            }
            else
            {
                iconPlaySmall.gameObject.SetActive(false);
            }
        }
    }

    public string GetSkillName()
    {
        return mAbility.GetName();
    }

    public int GetSkillKind()
    {
        return mAbility.kind;
    }

    public string GetSkillDesc(float minDamage, float maxDamage, float hitpoint = 0)
    {
        // Builds a temporary upgrade record holding only the given numbers; the int casts drop
        // fractions, so 12.7 damage becomes 12.
        var info = new AbilityUpgrade(0);

        info.mMinDamage = (int)minDamage;
        info.mMaxDamage = (int)maxDamage;
        info.mHitpoint = (int)hitpoint;

        return GameUtility.TankAbilityDescString(mVehicle, mAbility.kind, info);
    }

    /// <summary>
    /// The cooldown depends on both the vehicle kind and the ability kind, so SetData must run
    /// first.
    /// </summary>
    public float GetSkillCooldown()
    {
        float cooldown = GameUtility.GetTankAbilityCooldown(mVehicle.mKind, mAbility.kind);
        return cooldown;
    }

    /// <summary>
    /// Slots by kind are 4000-4999 for slot 1, 2000-2999 for slot 2, and anything else for slot 3.
    /// Each branch covers one state of which clicked name exists. When two or more clicked names
    /// exist, no branch matches and nothing is renamed. GameObject.Find only sees active objects,
    /// so an inactive clicked item counts as absent.
    /// </summary>
    public void OnSkillClick()
    {
        // location management
        if (GameObject.Find("ClickedTankSkillItem(Clone)1") != null && GameObject.Find("ClickedTankSkillItem(Clone)2") == null && GameObject.Find("ClickedTankSkillItem(Clone)3") == null)
        {
            // Slot 1 is the only marked one here: a slot-1 click renames this object to the plain
            // slot-1 name, while a slot-2 or slot-3 click clears the slot-1 mark and marks this
            // object with its own slot.
            if (mAbility.kind >= 4000 && mAbility.kind < 5000)
            {
                this.gameObject.name = "TankSkillItem(Clone)1";
            }
            else if (mAbility.kind >= 2000 && mAbility.kind < 3000)
            {
                if (GameObject.Find("ClickedTankSkillItem(Clone)1") != null)
                {
                    GameObject.Find("ClickedTankSkillItem(Clone)1").name = "TankSkillItem(Clone)1";
                    this.gameObject.name = "ClickedTankSkillItem(Clone)2";
                }
                else
                {
                    this.gameObject.name = "ClickedTankSkillItem(Clone)2";
                }
            }
            else
            {
                if (GameObject.Find("ClickedTankSkillItem(Clone)1") != null)
                {
                    GameObject.Find("ClickedTankSkillItem(Clone)1").name = "TankSkillItem(Clone)1";
                    this.gameObject.name = "ClickedTankSkillItem(Clone)3";
                }
                else
                {
                    this.gameObject.name = "ClickedTankSkillItem(Clone)3";
                }
            }
        }
        else if (GameObject.Find("ClickedTankSkillItem(Clone)1") == null && GameObject.Find("ClickedTankSkillItem(Clone)2") != null && GameObject.Find("ClickedTankSkillItem(Clone)3") == null)
        {
            if (mAbility.kind >= 4000 && mAbility.kind < 5000)
            {
            	if (GameObject.Find("ClickedTankSkillItem(Clone)2")!= null)
                {
	                GameObject.Find("ClickedTankSkillItem(Clone)2").name = "TankSkillItem(Clone)2";
	                this.gameObject.name = "ClickedTankSkillItem(Clone)1";
                }
                else
                {
	                this.gameObject.name = "ClickedTankSkillItem(Clone)1";
                }
            }
            else if (mAbility.kind >= 2000 && mAbility.kind < 3000)
            {
                // Clicking within the slot that is already marked renames this object to the plain
                // name instead of marking it.
                this.gameObject.name = "TankSkillItem(Clone)2";
            }
            else
            {
            	if (GameObject.Find("ClickedTankSkillItem(Clone)2")!= null)
                {
	                GameObject.Find("ClickedTankSkillItem(Clone)2").name = "TankSkillItem(Clone)2";
	                this.gameObject.name = "ClickedTankSkillItem(Clone)3";
                }
                else
                {
	                this.gameObject.name = "ClickedTankSkillItem(Clone)3";
                }
            }
        }
        else if (GameObject.Find("ClickedTankSkillItem(Clone)1") == null && GameObject.Find("ClickedTankSkillItem(Clone)2") == null && GameObject.Find("ClickedTankSkillItem(Clone)3") != null)
        {
            if (mAbility.kind >= 4000 && mAbility.kind < 5000)
            {
            	if (GameObject.Find("ClickedTankSkillItem(Clone)3")!= null)
                {
	                GameObject.Find("ClickedTankSkillItem(Clone)3").name = "TankSkillItem(Clone)3";
	                this.gameObject.name = "ClickedTankSkillItem(Clone)1";
                }
                else
                {
	                this.gameObject.name = "TankSkillItem(Clone)1";
                }
            }
            else if (mAbility.kind >= 2000 && mAbility.kind < 3000)
            {
            	if (GameObject.Find("ClickedTankSkillItem(Clone)3")!= null)
                {
	                GameObject.Find("ClickedTankSkillItem(Clone)3").name = "TankSkillItem(Clone)3";
	                this.gameObject.name = "ClickedTankSkillItem(Clone)2";
                }
                else
                {
	                this.gameObject.name = "ClickedTankSkillItem(Clone)2";
                }
            }
            else
            {
                this.gameObject.name = "TankSkillItem(Clone)3";
            }
        }
        else if (GameObject.Find("ClickedTankSkillItem(Clone)1") == null && GameObject.Find("ClickedTankSkillItem(Clone)2") == null && GameObject.Find("ClickedTankSkillItem(Clone)3") == null)
        {
            // Nothing is marked yet, so this object takes the clicked name for its slot; for
            // example, kind 2050 becomes ClickedTankSkillItem(Clone)2.
            if (mAbility.kind >= 4000 && mAbility.kind < 5000)
            {
                this.gameObject.name = "ClickedTankSkillItem(Clone)1";
            }
            else if (mAbility.kind >= 2000 && mAbility.kind < 3000)
            {
                this.gameObject.name = "ClickedTankSkillItem(Clone)2";
            }
            else
            {
                this.gameObject.name = "ClickedTankSkillItem(Clone)3";
            }
        }

        // ability selection
        if (onItemClick != null)
        {
            onItemClick(this);

            // The video player only receives data when onItemClick is set and the player instance
            // exists.
            if(WRPVideoPlayerBinding.instance != null)
            {
                WRPVideoPlayerBinding.instance.SetData(mVehicle, mAbility);
            }
        }
    }
}
