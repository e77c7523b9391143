/*
 * Avatar picker: at start, six items get ids 1 to 6 and the last chosen avatar is preselected.
 * Confirming copies the active item's id, raises OnCompanySelectIcon and hides the picker.
 */
using UnityEngine;

public class CompanyAvatar : MonoBehaviour 
{
	[SerializeField] private CompanyAvatarItem[] mAvatars;
	private int mLastAvatar = 1;
	public int LastAvatar {get{ return mLastAvatar;}}

	void Start () 
	{
	    // Fills ids 1 to 6, so mAvatars needs at least six entries.
	    for (int i = 0; i < 6; i++)
	    {
	        mAvatars[i].SetAvatar(i + 1);
	    }
	    // The id is 1-based, so the default id 1 clicks mAvatars[0].
	    mAvatars[mLastAvatar - 1].OnClick();
	}

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

	public void OnSelectClick() 
	{
		// Reads the statically active item, so it needs a click first; Start provides one.
		mLastAvatar = CompanyAvatarItem.ActiveAvatar.Avatar;
		Events.Invoke(EventEnum.OnCompanySelectIcon);
		Hide ();
	}

	public void OnCloseClick() 
	{
		Hide ();
	}
}
