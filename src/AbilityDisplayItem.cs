/*
 * Popup entry for one ability: SetData keeps the ability kind for hiding by kind and writes the
 * bold name and short description into whichever labels are assigned.
 */
using UnityEngine;

public class AbilityDisplayItem : MonoBehaviour 
{
	public UIWidget mWidget;
	public UILabel mName;
	public UILabel mDesc;
	
	short mKind;
	[HideInInspector]
	public float mLife;

	public short kind
	{
		get { return mKind; }
	}

	public void SetData(AbilityBase ability)
	{
		mKind = ability.kind;
		
		if(mName)
		{
			mName.text = GameUtility.Bold("["+ability.GetName()+"]");
		}

		if(mDesc)
		{
			mDesc.text = GameUtility.Bold(ability.GetDescLite());		
		}
	}
}
