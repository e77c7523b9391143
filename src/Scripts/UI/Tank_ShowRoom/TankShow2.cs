/*
 * Fills a tank detail panel from a vehicle: name and class labels, eight attribute bars, and one
 * or two radar graphs, with a button that toggles between the bar and radar views. SetVehicle
 * drives all of it and also starts a name-board effect that stays until CloseEffect or
 * destruction. The 3D-view button only forwards the click to subscribers of on3DShow.
 */
using UnityEngine;
using System;

// detailed tank show
public class TankShow2 : MonoBehaviour
{
    public UISprite classIcon;
    public UILabel className;
    public UILabel tankName;
    public Transform phaseRoot;
    public Transform BarAttributeRoot;
    public Transform RadarGraphRoot;
    public TankRadarGraph RadarGraph;
    public TankRadarGraph RadarGraph2;
    public UILabel labelShow;
    public Transform levelRoot;
    public Transform tankClassTips;

    private GameObject mBoardEffect;
    private const int dimensionNum = 5;
    private const int AttsNum = 8;

    public UILabel WeaponFeatureLabel;
    public UILabel TankPosition;

    private Instance.Vehicle selfTank;

	/// <summary>
	/// Sets the order of the attributes shown by AttBars; entry i pairs with AttBars[i], so both
	/// need eight entries.
	/// </summary>
	private AugmentType[] Atts = new AugmentType[8]{
		AugmentType.Damage,AugmentType.ReloadTime,AugmentType.Hitpoint,AugmentType.Armor,
		AugmentType.SpeedLimit,AugmentType.TraversalSpeed,AugmentType.Range,AugmentType.ShellSpeed};
		
	public TankAttributeBar[] AttBars = new TankAttributeBar[AttsNum];

    enum AttributeMode
    {
        Bar = 0,
        Radar
    }

    public delegate void On3DShow();

    /// <summary>
    /// Starts as Radar; only SetAttMode changes which roots are active, and SetVehicle does not
    /// call it.
    /// </summary>
    private AttributeMode mAttMode = AttributeMode.Radar;

    On3DShow pb;
    public event On3DShow on3DShow
    {
        add { pb += value; }
        remove { pb -= value; }
    }

    float[] radarThresholds = new float[dimensionNum] { 10, 10, 10, 10, 10 };
    float[] radarThresholds2 = new float[dimensionNum] { 10, 10, 10, 10, 10 };
    float[] radarValues = new float[dimensionNum];
    float[] radarValues2 = new float[dimensionNum];

    bool mInitialed;

    public void SetVehicle(Instance.Vehicle vehicle, bool withStaff = true, bool withExterior = true, bool withMastery = true)
    {
        selfTank = vehicle;
        if (!mInitialed)
        {
            mInitialed = true;
        }

        // tank
        TankTable.Data t = TankTable.Get(vehicle.mKind);
        AmmoTable.Data a = AmmoTable.Get(t.mAmmo);

        classIcon.spriteName = "class_" + ((int)t.mClass);
        className.text = Localization2.GetBold("vehicle_class_"+((int)t.mClass));

		// With an exterior, the title shows the exterior name followed by the base tank name in
		// brackets.
		Instance.Exterior exterior = LocalInventory.Get<Instance.Exterior>(vehicle.mExterior);
		if(exterior == null)
		{
            tankName.text = Localization2.GetBold(t.mNameKey);		
		}
		else
		{
			 ExteriorTable.Data exdata = ExteriorTable.Get(exterior.mKind);
             tankName.text = Localization2.GetBold(exdata.mNameKey) + "(" + Localization2.GetBold(t.mNameKey) + ")";		
		}

        for (int i = 0; i < AttsNum; i++)
        {
            AttBars[i].SetData(vehicle, Atts[i], true, withStaff, withExterior, withMastery);
        }

        // These are two dimension sets for the vehicle that differ only in the second flag; the
        // loop below widens the gap between them.
        radarValues = GameUtility.CalcTankDimensionValus(vehicle, false, true);
        radarValues2 = GameUtility.CalcTankDimensionValus(vehicle, true, true);

        for (int i = 0; i < dimensionNum; i++)
        {
            // Triples the gap from the first set: a base of 4 and a second value of 5 give (5 - 4)
            // * 3 + 4 = 7, and a lower second value moves down by the same rule.
            radarValues2[i] = (radarValues2[i] - radarValues[i]) * 3f + radarValues[i];
        }

        RadarGraph.SetValue(radarValues, radarThresholds);

        // The second graph is optional and uses the same thresholds of 10 per dimension.
        if(RadarGraph2 != null)
        RadarGraph2.SetValue(radarValues2, radarThresholds);

        tankClassTips.gameObject.SetActive(false);

        ShowEffect();
        labelShow.text = Localization2.GetBold("tank_show_attributes");

        WeaponFeatureLabel.text = (Localization2.GetBold("tank_desc_" + vehicle.mKind));  

        TankPosition.text = Localization2.Get("tank_type_" + vehicle.mKind);
    }

    void OnDestroy()
    {
        if (mBoardEffect != null)
        {
            GameObject.DestroyImmediate(mBoardEffect);
            mBoardEffect = null;
        }
    }

    /// <summary>
    /// Flips between the two modes; SetAttMode switches the roots and rewrites the heading label.
    /// </summary>
    public void ButtonChangeAttributeModeClick()
    {
        if (mAttMode == AttributeMode.Bar)
            SetAttMode(AttributeMode.Radar);
        else if (mAttMode == AttributeMode.Radar)
            SetAttMode(AttributeMode.Bar);
    }

    private void SetAttMode(AttributeMode attMode)
    {
        mAttMode = attMode;

        if (attMode == AttributeMode.Bar)
        {
            BarAttributeRoot.gameObject.SetActive(true);
            RadarGraphRoot.gameObject.SetActive(false);
            RadarGraph.gameObject.SetActive(false);
            labelShow.text = Localization2.GetBold("tank_show_dimensions");
        }
        else if (attMode == AttributeMode.Radar)
        {
            BarAttributeRoot.gameObject.SetActive(false);
            RadarGraphRoot.gameObject.SetActive(true);
            RadarGraph.gameObject.SetActive(true);
            labelShow.text = Localization2.GetBold("tank_show_attributes");
        }
    }

    public void OnTankClassTipsClick()
    {
        // Toggles the tips; OnTipsClick and SetVehicle only ever hide them.
        tankClassTips.gameObject.SetActive(!tankClassTips.gameObject.activeSelf);
    }

    public void OnTipsClick()
    {
        tankClassTips.gameObject.SetActive(false);
    }

    public void CloseEffect()
    {
        if (mBoardEffect != null)
        {
            GameObject.DestroyImmediate(mBoardEffect);
            mBoardEffect = null;
        }
    }

    public void ShowEffect()
    {
        // Only one board effect exists at a time; CloseEffect and OnDestroy set the field to null
        // so a later call can create a new one.
        if (mBoardEffect == null)
        {
            var effect = UIEffect.Play("tank_name_board", false, true);
            // Converts the name label's world position into this panel's local space to place the
            // effect over the name.
            effect.transform.localPosition = transform.InverseTransformPoint(tankName.transform.position);

            mBoardEffect = effect;
        }
    }

    public void OnButton3DShow()
    {
        if (pb != null)
        {
            pb();
        }
    }
}
