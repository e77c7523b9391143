/*
 * A scroll-list cell for one exterior choice of a tank. SetData takes a (tank kind, exterior kind)
 * pair, where kind 0 is the default look. It binds the icon, name and quality frame, then derives
 * the owned or equipped badge from the local inventory. Clicking broadcasts the exterior kind
 * through the ExteriorSelected event.
 */
using System;
using UnityEngine;

public class ExteriorItem : ScrollItem
{
    public UITexture texture;
    public Transform statusOwned;
    public Transform statusEquiped;
    public UILabel exteriorName;
    public Transform selected;

    public Transform quality;
    public UISprite border;

    /// <summary>
    /// Shared by every cell. The page must set it through SetTemplate before GetNew instantiates
    /// copies.
    /// </summary>
    private static GameObject mTemplate;

    private short mTankKind;
    private short mExteriorKind;


    public static void SetTemplate(GameObject _template)
    {
        mTemplate = _template;
    }

    public short ExteriorKind
    {
        get
        {
            return mExteriorKind;
        }
    }

    public static ExteriorItem GetNew()
    {
        return GameObject.Instantiate(mTemplate).GetComponent<ExteriorItem>();
    }

    public override void SetData(object data)
    {
        if (null != data)
        {
            // First is the tank kind and Second is the exterior kind.
            Pair<Int16, Int16> datapair = data as Pair<Int16, Int16>;
            SetData(datapair.First, datapair.Second);
        }
    }

    private void SetData(Int16 tankKind, Int16 exteriorKind)
    {
        mTankKind = tankKind;
        mExteriorKind = exteriorKind;

        var tankdata = TankTable.Get(tankKind);
        if (exteriorKind == 0)
        {
            ABM.Bind("ui/icon/tank", tankdata.mNameKey, texture);
            exteriorName.text = Localization2.GetBold("exterior_default");
            quality.gameObject.SetActive(false);
            border.spriteName = "tank_item_frame";
        }
        else
        {
            var data = ExteriorTable.Get(exteriorKind);
            ABM.Bind("ui/icon/tank", data.mNameKey, texture);
            exteriorName.text = Localization2.GetBold(data.mNameKey);
            // Kinds at or above Super_exterior_kind get the quality badge and the purple frame.
            quality.gameObject.SetActive((data.mKind >= Defines.Super_exterior_kind));
            border.spriteName = data.mKind < Defines.Super_exterior_kind ? "tank_item_frame" : "tank_item_frame_purple";
        }
        RefreshStatus();
    }

    public void OnClicked()
    {
        Events.Invoke<Int16>(EventEnum.ExteriorSelected, mExteriorKind);
    }

    public bool Selected
    {
        set
        {
            selected.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Equipped takes precedence over owned. With nothing equipped the current kind stays 0, so the
    /// default cell shows as equipped.
    /// </summary>
    public void RefreshStatus()
    {
        var vehicle = LocalInventory.GetVehicleByKind(mTankKind);
        var curExterior = LocalInventory.Get<Instance.Exterior>(vehicle.mExterior);
        var exterior = LocalInventory.GetExteriorByKind(mExteriorKind);
        Int16 curExteriorKind = 0;
        if (curExterior != null)
        {
            curExteriorKind = curExterior.mKind;
        }

        if (mExteriorKind == curExteriorKind)
        {
            statusOwned.gameObject.SetActive(false);
            statusEquiped.gameObject.SetActive(true);
        }
        else if (null != exterior)
        {
            statusOwned.gameObject.SetActive(true);
            statusEquiped.gameObject.SetActive(false);
        }
        else
        {
            statusOwned.gameObject.SetActive(false);
            statusEquiped.gameObject.SetActive(false);
        }


    }
}
