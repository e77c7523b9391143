/*
 * Avatar cell whose sprite is named after its numeric id. A static mActive keeps at most one item
 * showing its selection marker.
 */
using UnityEngine;

public class CompanyAvatarItem : MonoBehaviour 
{
	private int mAvatar = 0;
	[SerializeField] private UISprite mIcon;
	[SerializeField] private UISprite mSelect;
	private static CompanyAvatarItem mActive;
	public int Avatar {get{return mAvatar;}}
	public static CompanyAvatarItem ActiveAvatar{get{return mActive;}}
	// Use this for initialization
	void Start () 
	{
		Refresh ();
	}

	public void SetAvatar(int avatar)
	{
		mAvatar = avatar;
		Refresh ();
	}

	private void Refresh()
	{
		// The sprite name is the id as text, so id 3 uses sprite "3".
		mIcon.spriteName = Avatar.ToString ();
	}

	private void Select()
	{
		mSelect.gameObject.SetActive (true);
	}

	private void Deselect()
	{
		mSelect.gameObject.SetActive (false);
	}

	/// <summary>
	/// Deselects the previous active item before marking this one, so only one marker stays
	/// visible.
	/// </summary>
	public void OnClick() 
	{
		if(null != mActive)
		{
			mActive.Deselect ();
		}	
		mActive = this;
		Select ();
	}
}
