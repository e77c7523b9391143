/*
 * A tab button with a selected and an unselected look. A static current tab means clicking one tab
 * deselects the previous one, and then onClick is raised.
 */
using UnityEngine;

public class TankTab : MonoBehaviour
{
    [SerializeField]
    private UISprite icon;
 
    [SerializeField]
    private UILabel label;

    [SerializeField]
    private UIButton2 button;

    static TankTab mCurrent = null;

	public object userdata;

	public enum ETextureType
	{
		tt1,
		tt2
	}

	private ETextureType mTextureType = ETextureType.tt1;

	public System.Action<TankTab> onClick;

    /// <summary>
    /// Packed RGBA hex values: indices 0 and 1 colour the text and outline when unselected, and
    /// indices 2 and 3 when selected.
    /// </summary>
    uint[] colors = new uint[4] { 0x7b838aff, 0x20u, 0xffffffff, 0x5ca4ccff };

	public static TankTab Current { get { return mCurrent; } }

	public ETextureType TextureType
	{
		get{return mTextureType;}
		// Changing the texture set reapplies whichever look matches the tab's current selection.
		set
		{
			mTextureType = value;
			if (this == Current)
				Select ();
			else
				Deselect ();
		}
	}

	// Use this for initialization
	void Awake ()
	{
        button.onClick.Add(new EventDelegate(OnItemClick));
        // Every tab starts unselected; only OnItemClick sets the current tab.
        Deselect();
	}

    public void OnItemClick()
    {
        // deselect prev
        if (null != mCurrent)
            mCurrent.Deselect();

        // select on
        mCurrent = this;
        Select();

        if (onClick != null)
        {
            onClick(this);
        }
    }

	private void Select()
    {
		icon.spriteName = mTextureType == ETextureType.tt1 ? "tank_tab_h" : "staff_tab_h";
        label.color = NGUIMath.HexToColor(colors[2]);
        label.effectColor = NGUIMath.HexToColor(colors[3]);
	}

    private void Deselect()
    {
		icon.spriteName = mTextureType == ETextureType.tt1 ? "tank_tab" : "staff_tab";
        label.color = NGUIMath.HexToColor(colors[0]);
        label.effectColor = NGUIMath.HexToColor(colors[1]);
    }
}
