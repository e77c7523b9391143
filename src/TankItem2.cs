/*
 * Entry in a tank list: binds a vehicle's icon, name, class icon, free and trial flags, and an
 * optional notice badge for claimable mastery rewards. A click raises the entry, re-centers the
 * one raised before through a static last-active reference, and invokes TankSelected.
 */
using UnityEngine;
public class TankItem2 : MonoBehaviour
{
    public UITexture texture;
    public UISprite frame;
    public UILabel tankName;
    public UISprite classIcon;
    public Transform freeFlag;
    public Transform trialFlag;
	public UISprite NoticeSprite;
    public Transform contentRoot;

    public Instance.Vehicle instance{ get{ return mVehicle; } }

    private bool mInitialed = false;
    private Instance.Vehicle mVehicle;
    static private TankItem2 mLastActive = null;

	private bool bselfShowNotice=false;


	/// <summary>
	/// The badge is off unless bShowNotice is set; with it set,
	/// GameUtility.GetVehicleMasteryCouldGet decides. The flag is kept so OnVehicleMasteryGetReward
	/// can check again later.
	/// </summary>
	public void Set(Instance.Vehicle vehicle, bool bShowNotice=false)
	{
		bselfShowNotice = bShowNotice;
		if (NoticeSprite != null) {
			if (!bselfShowNotice) {
				NoticeSprite.gameObject.SetActive(false);
			}
			else if (bselfShowNotice) {
				NoticeSprite.gameObject.SetActive(GameUtility.GetVehicleMasteryCouldGet(vehicle));
			}
		}

		if (!mInitialed) 
			mInitialed = true;

        mVehicle = vehicle;
        TankTable.Data vehicleData = TankTable.Get(vehicle.mKind);

		Instance.Exterior exterior = LocalInventory.Get<Instance.Exterior> (vehicle.mExterior);
		if (exterior != null)
		{
			var exteriorData = ExteriorTable.Get (exterior.mKind);
			ABM.Bind ("ui/icon/tank", exteriorData.mNameKey, texture);
			tankName.text = Localization2.GetBold (exteriorData.mNameKey);
		}
		else
		{
			ABM.Bind ("ui/icon/tank", vehicleData.mNameKey, texture);
			tankName.text = Localization2.GetBold (vehicleData.mNameKey);
		}

        // Normal colors for owned vehicles, unexpired trials (an expire time of 0 means no trial)
        // and free tanks; greyed and black otherwise.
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

        classIcon.spriteName = "class_" + ((int)vehicleData.mClass).ToString();
        freeFlag.gameObject.SetActive(LocalFreeTank.HasTank(mVehicle.mKind));
        trialFlag.gameObject.SetActive(!mVehicle.mOwned && (mVehicle.mExpireTime != 0 && Timer.sysTime < mVehicle.mExpireTime));
        // Every rebind leaves the entry lowered, whatever raise came before.
        MoveCenter();
    }

    /// <summary>
    /// Reacts only to the matching tank kind, checking the badge again after a reward was claimed.
    /// </summary>
    public void OnVehicleMasteryGetReward(short tankKind)
    {
        if (tankKind == mVehicle.mKind)
        {
            if (NoticeSprite != null)
            {
                if (!bselfShowNotice)
                {
                    NoticeSprite.gameObject.SetActive(false);
                }
                else if (bselfShowNotice)
                {
                    NoticeSprite.gameObject.SetActive(GameUtility.GetVehicleMasteryCouldGet(mVehicle));
                }
            }
        }
    }

    public void Refresh()
    {
        TankTable.Data vehicleData = TankTable.Get(mVehicle.mKind);
        // Only ownership decides the tint here, unlike Set, which also counts active trials and
        // free tanks.
        if (mVehicle.mOwned)
        {
            texture.shader = Shader.Find("Unlit/Transparent Colored");
            texture.color = Color.white;
        }
        else
        {
            texture.shader = Shader.Find("Unlit/Transparent Colored_grey");
            texture.color = Color.black;
        }
    }

    /// <summary>
    /// Clicking the entry that is already active only raises it again and sends the event again.
    /// </summary>
    public void OnClicked()
    {
        if (mLastActive != this)
        {
            if (null != mLastActive)
            {
                mLastActive.MoveCenter();
            }

            mLastActive = this;
        }

        MoveUp();

        if (mVehicle != null)
        {
            Events.Invoke(EventEnum.TankSelected, mVehicle);
        }
    }

    public void MoveUp()
    {
        // Raises the content 6 units; MoveCenter resets it to the origin.
        contentRoot.localPosition = new Vector3(0f, 6f, 0f);
    }

    public void MoveCenter()
    {
        contentRoot.localPosition = new Vector3(0f, 0f, 0f);
    }
}
