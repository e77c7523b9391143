/*
 * Entry in the staff screen's vehicle list: binds a vehicle's icon, name, class icon and free and
 * trial flags, and raises StaffTankSelected when clicked. Instances are made from a static
 * template that StaffTankAssign sets, and a static last-active reference keeps only one entry
 * shifted at a time.
 */
using System;
using UnityEngine;

public class StaffTankItem : ScrollItem
{
    public UITexture texture;
    public UILabel tankName;
    public UISprite classIcon;
    public Transform freeFlag;
    public Transform trialFlag;
    public Transform contentRoot;

    public Instance.Vehicle instance{ get{ return mVehicle; } }

    private Instance.Vehicle mVehicle;
    static private GameObject mTemplate;
    static private StaffTankItem mLastActive = null;

    public static void SetTemplate(GameObject _template)
    {
        mTemplate = _template;
    }

    public static StaffTankItem GetNew()
    {
        return ((GameObject)GameObject.Instantiate(mTemplate)).GetComponent<StaffTankItem>();
    }

    /// <summary>
    /// Data that is not a vehicle is ignored, and the previous display stays.
    /// </summary>
    public override void SetData(System.Object data)
    {
        Instance.Vehicle vehicle = data as Instance.Vehicle;
        if (vehicle != null)
        {
            Set(vehicle);
        }
    }

    private void Set(Instance.Vehicle vehicle)
    {
        mVehicle = vehicle;

		TankTable.Data tankData = TankTable.Get (vehicle.mKind);
		Instance.Exterior exterior = LocalInventory.Get<Instance.Exterior> (vehicle.mExterior);
		if (exterior != null)
		{
			var exteriorData = ExteriorTable.Get (exterior.mKind);
			ABM.Bind ("ui/icon/tank", exteriorData.mNameKey, texture);
			tankName.text = Localization2.GetBold (exteriorData.mNameKey);
		}
		else
		{
			ABM.Bind ("ui/icon/tank", tankData.mNameKey, texture);
			tankName.text = Localization2.GetBold (tankData.mNameKey);
		}

        // Shown in normal colors if owned, in an unexpired trial (an expire time of 0 means no
        // trial) or free; otherwise greyed and black.
        if (vehicle.mOwned || ((vehicle.mExpireTime != 0 && Timer.sysTime < vehicle.mExpireTime) || LocalFreeTank.HasTank(vehicle.mKind)))
        {
            texture.shader = Shader.Find("Unlit/Transparent Colored");
            texture.color = Color.white;
        }
        else
        {
            texture.shader = Shader.Find("Unlit/Transparent Colored_grey");
            texture.color = Color.black;
        }

        // The sprite name is "class_" plus the numeric class; for example, class value 2 gives
        // class_2.
        classIcon.spriteName = "class_" + ((int)tankData.mClass).ToString();
        freeFlag.gameObject.SetActive(LocalFreeTank.HasTank(mVehicle.mKind));
        trialFlag.gameObject.SetActive(!mVehicle.mOwned && (mVehicle.mExpireTime != 0 && Timer.sysTime < mVehicle.mExpireTime));
    }

    public void OnClicked()
    {
        if (mVehicle != null)
        {
            Events.Invoke(EventEnum.StaffTankSelected, mVehicle);
        }
    }

    /// <summary>
    /// Shifts the content 16 units right and re-centers the entry shifted before, so
    /// StaffTankAssign's highlight follows a single item.
    /// </summary>
    public void MoveUp()
    {
        contentRoot.localPosition = new Vector3(16f, 0f, 0f);
        if (mLastActive != null && mLastActive != this)
        {
            mLastActive.MoveCenter();
        }

        mLastActive = this;
    }

    public void MoveCenter()
    {
        contentRoot.localPosition = new Vector3(0f, 0f, 0f);
    }
}
