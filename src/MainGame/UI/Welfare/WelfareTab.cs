/*
 * Turns a button into one of a set of mutually exclusive tabs. The static mCurrent tracks the
 * selected tab, so clicking a tab deselects the previous one, restyles the new one and forwards
 * the click through onClick.
 */
using UnityEngine;

public class WelfareTab : MonoBehaviour
{
	[SerializeField]GameObject icon;
	[SerializeField]GameObject iconHighlight;
	[SerializeField]UILabel label;
	[SerializeField]UIButton2 button;
	[SerializeField]GameObject notice;

	/// <summary>
	/// Colour pairs: indices 0 and 1 style a deselected label, and indices 2 and 3 a selected one.
	/// </summary>
	private uint[] colors = new uint[] {
		0x7B838AFF, // 灰
		0x00000020, // 灰边
		0xFFFFFFFF, // 白
		0x5CA4CCFF, // 蓝边
		};

	static WelfareTab mCurrent = null;
	public static WelfareTab Current { get { return mCurrent; } }

	public object tag = null;
	public System.Action<WelfareTab> onClick = null;

	void Awake()
	{
		// Button clicks and direct OnClick calls go through the same path.
		button.onClick.Add(new EventDelegate(OnClick));
		notice.SetActive(false);
		// Every tab starts deselected; selection comes only through OnClick.
		Deselect();
	}

	public void OnClick()
	{
		if(null != mCurrent)
			mCurrent.Deselect();
		mCurrent = this;
		Select();
	
		if(null != onClick)
			onClick(this);
	}

	void Select()
	{
		iconHighlight.SetActive(true);
		icon.SetActive(false);
		label.color = NGUIMath.HexToColor(colors[2]);
		label.effectColor = NGUIMath.HexToColor(colors[3]);
	}

	void Deselect()
	{
		iconHighlight.SetActive(false);
		icon.SetActive(true);
		label.color = NGUIMath.HexToColor(colors[0]);
		label.effectColor = NGUIMath.HexToColor(colors[1]);
	}

	void Notice(bool visible)
	{
		notice.SetActive(visible);
	}
}
