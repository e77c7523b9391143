/*
 * Holds the widget references for one vehicle's avatar, name, border, grade and class;
 * VehicleItemPurchaseSlot declares no members.
 */
using DataStructure;
using UI;
using UnityEngine;

public class VehicleItem : MonoBehaviour
{
	public short kind;
	public UITexture vehicleAvatar;
	public UILocalize vehicleName;
	public UISprite border;
	public UILabel grade;
	public UISprite vclass;

}

public class VehicleItemPurchaseSlot : MonoBehaviour
{

}
