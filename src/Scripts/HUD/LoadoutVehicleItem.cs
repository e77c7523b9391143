/*
 * Shows one vehicle slot in a loadout. Setup looks up the vehicle, uses the exterior's name and
 * icon when that exterior exists, flags free vehicles, and clears the slot for unknown kinds.
 * SetPlayer labels the slot with the player's name and highlights the border for the local player.
 */
using UnityEngine;
using DataStructure;

public class LoadoutVehicleItem : MonoBehaviour 
{
	public UITexture icon;
	public UILabel nameLabel;
	public UILabel playerNameLabel;
	public UISprite border;
	public UISprite confirmed;
    public Transform freeFlag;
	private short mKind = 0;
	private short mExteriorKind = 0;
	
    public short kind
    {
        get { return mKind; }
    }

    public short exteriorKind
    {
        get { return mExteriorKind; }
    }

    public void Setup(short vehicleKind, short exteriorKind)
	{
		TankTable.Data vehicle = TankTable.Get(vehicleKind);
		if (vehicle != null)
		{
            mKind = vehicleKind;
            mExteriorKind = exteriorKind;
            ExteriorTable.Data ext = ExteriorTable.Get(exteriorKind);
            if (ext != null)
            {
                nameLabel.text = Localization2.GetBold(ext.mNameKey);
                ABM.Bind("ui/icon/tank", ext.mNameKey, icon);
            }
            else
            {
                nameLabel.text = Localization2.GetBold(vehicle.mNameKey);
                ABM.Bind("ui/icon/tank", vehicle.mNameKey, icon);
            }
            if(freeFlag != null)
            {
                freeFlag.gameObject.SetActive(LocalFreeTank.HasTank(vehicleKind));
            }
		}
		else
		{
			// An unknown vehicle resets the kind and clears the name, icon and free flag; the
			// exterior kind keeps its previous value.
			mKind = 0;
			nameLabel.text = string.Empty;
			icon.mainTexture = null;
            if(freeFlag != null)
            {
                freeFlag.gameObject.SetActive(false);
            }
        }
		// Every call to Setup hides the confirmed mark; SetComfirm shows it again.
		if(confirmed != null)
			confirmed.gameObject.SetActive(false);
	}

	public void SetPlayer(Player p)
	{
		if(playerNameLabel != null)
		{
			if(p != null && p.generalInfo != null)
			{
				playerNameLabel.text = GameUtility.Bold(p.generalInfo.mName);
			}
		}

		// A null player or missing general info gets the plain border, the same as another player.
		if(p != null && p.generalInfo != null && p.generalInfo.mAccountID == LocalAccount.Data.mAccountID)
		{
			border.spriteName = "selected_bg1";
		}
		else
		{
			border.spriteName = "selected_bg";
		}
	}

	public void SetComfirm(bool value)
	{
		confirmed.gameObject.SetActive(value);
	}

    public void Refresh()
    {
    }
}
