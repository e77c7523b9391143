/*
 * Radio-style chest tab: one static mCurrent marks the selected toggle across all instances. A
 * click unhighlights the previous one, selects this one, updates its sprite to blue or gray and
 * calls onItemClick.
 */
using UnityEngine;

public class ChestToggle : MonoBehaviour {

    private static ChestToggle mCurrent;
    public static ChestToggle Current { get { return mCurrent; } }
    public bool IsActive { get { return this == mCurrent; } }

    private UISprite toggleSprite;

    public object tag;

    public System.Action<ChestToggle> onItemClick;

    void Awake()
    {
        toggleSprite = GetComponent<UISprite>();
        UIEventListener.Get(this.gameObject).onClick += OnItemClick;
    }

    /// <summary>
    /// A disabled toggle gives up the selection, so Current is null until another is clicked.
    /// </summary>
    void OnDisable()
    {
        if (this == mCurrent)
        {
            mCurrent = null;
        }
    }

    void OnEnable()
    {
        Refresh();
    }

    void Refresh()
    {
        if (null == toggleSprite)
        {
            return;
        }
        if (this == Current)
        {
            toggleSprite.spriteName = "chest_button_blue";
        }
        else
        {
            toggleSprite.spriteName = "chest_button_gray";
        }
    }

    public void OnItemClick(GameObject Sender)
    {
        if (null != Current)
        {
            Current.Hightlight(false);
        }
        mCurrent = this;

        Refresh();

        if (onItemClick != null)
        {
            onItemClick(this);
        }
    }

    void Hightlight(bool on)
    {
        if (null != toggleSprite)
        {
            toggleSprite.spriteName = !on ? "chest_button_gray" : "chest_button_blue";
        }
    }

    /// <summary>
    /// Selects this toggle in code through the same path as a click, including the callback.
    /// </summary>
    public void ActiveSelf()
    {
        OnItemClick(this.gameObject);
    }
}
