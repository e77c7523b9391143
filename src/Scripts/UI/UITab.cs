/*
 * Builds a row of tabs from a Resources template under a serialized background transform, lays
 * them out left to right and tracks which tab is selected. AddTab creates a tab, finds its frame
 * and label among its children, hooks up its click and sets its localization key, then calls
 * Realign. Realign places the active tabs one after another, using each tab's collider width, and
 * highlights the first tab. SetTab changes the selection without animation. OnClickedTab finds the
 * clicked button through UIButton2.current, fades the highlights and runs onChangeTab only when
 * the selection changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UITab : MonoBehaviour
{   
    [System.SerializableAttribute()]
    public class Tab
    {
        public string       mKey;
        public GameObject   mGO;
        public UISprite     mSprite;
        public UILabel      mLabel;
        public UILocalize   mLocalize;
        public UIButton2    mButton;
        public UIWidget     mFrame;
    }

    public List<EventDelegate>          onChangeTab       = new List<EventDelegate>();

    [SerializeField][HideInInspector]
    private Transform                   mTabBackground;

    [SerializeField][HideInInspector]
    private float                       mFirstLocation;

    [SerializeField][HideInInspector]
    private List<Tab>                   mTabs            = new List<Tab>();

    [SerializeField][HideInInspector]
    private Color32                     mActiveFontColor = new Color32(255,255,255,255);
    
    [SerializeField][HideInInspector]
    private Color32                     mInactiveFontColor = new Color32(132,130,166,255);

    int                                 mSelection;

    /// <summary>
    /// Counts all tabs, hidden ones included.
    /// </summary>
    public int size { get { return mTabs.Count; } }

    public Tab              GetTabByIndex(int index)    { return mTabs[index]; }
    
    public int              selection   { get { return mSelection; } }

    public void         AddTab(string key, int index = -1)
    {
        GameObject go = Instantiate(Resources.Load("Templates/Common/Tab/Tab")) as GameObject;
        go.transform.SetParent(mTabBackground, false);
        
        Tab t = new Tab();
        t.mGO = go;
        t.mKey      = key;
        t.mSprite   = go.GetComponent<UISprite>();

        for(int i = 0 ; i < go.transform.childCount ; i++)
        {
            // Each child is checked for both components; for each one, the last child that has it
            // wins.
            UIWidget w = go.transform.GetChild(i).GetComponent<UIWidget>();
            UILabel l = go.transform.GetChild(i).GetComponent<UILabel>();
            if (w)  t.mFrame = w;
            if (l)  t.mLabel = l;
        }

        // A tab template without a label child fails here.
        t.mLocalize = t.mLabel.GetComponent<UILocalize>();

        t.mButton   = go.GetComponent<UIButton2>();

        t.mButton.onClick.Add(new EventDelegate(OnClickedTab));
        t.mLocalize.SetKey(key);

        // A negative or out-of-range index appends the tab at the end.
        if(index >= 0 && index < mTabs.Count)   mTabs.Insert(index, t);
        else                                    mTabs.Add(t);
        Realign();
    }

    public void     Clear()
    {
        foreach(Tab tab in mTabs)
        {
            // This should destroy immediate because it is an editor function
            DestroyImmediate(tab.mGO);
        }

        mTabs.Clear();
    }

    public string       GetTabKey(int index)
    {
        if(index >= 0 && index < size)  return mTabs[index].mKey;
        // Returns an empty string for an index out of range.
        return string.Empty;
    }

    public void         RemoveTab(int index)
    {
        if(index >= 0 && index < size)
        {
            Tab tab = mTabs[index];
            DestroyImmediate(tab.mGO);

            mTabs.RemoveAt(index);
        }
        // Layout is refreshed even when the index was out of range and nothing was removed.
        Realign();
    }

    public void         HideTab(int index)
    {
        if( index >= 0 && index < size)
        {
            mTabs[index].mGO.SetActive(false);
        }
        Realign();
    }

    public void         Realign()
    {
        float loc = mFirstLocation;
        for(int i = 0 ; i < mTabs.Count ; i++)
        {
            // Inactive tabs are skipped and take up no space.
            if(mTabs[i].mGO.activeInHierarchy)
            {
                Vector3 pos = mTabs[i].mGO.transform.localPosition;
                pos.x = loc;
                mTabs[i].mGO.transform.localPosition = pos;

                BoxCollider col = mTabs[i].mGO.GetComponent<BoxCollider>();
                // A tab without a BoxCollider adds no width, so the next tab starts at the same x.
                if (col)    loc += col.size.x;

                // The highlight goes to index 0 whatever mSelection holds.
                bool start = i == 0;

                mTabs[i].mFrame.alpha = start ? 1 : 0;
                mTabs[i].mLabel.color = start ? mActiveFontColor : mInactiveFontColor;
            }
        }
    }

    public void         SetTab(int index)
    {
        mSelection  = index;

        for(int i = 0 ; i < size ; i++)
        {
            bool selected = i == mSelection;

            TweenAlpha alpha = mTabs[i].mFrame.GetComponent<TweenAlpha>();
            // A running alpha tween is stopped so it doesn't override the value set next.
            if (alpha != null)  alpha.enabled = false;

            mTabs[i].mFrame.alpha   = selected ? 1 : 0;
            mTabs[i].mLabel.color   = selected ? mActiveFontColor : mInactiveFontColor;
        }
    }

    public void         SetTabVisible(int index, bool visible)
    {
        if(index >= 0 && index < mTabs.Count)   mTabs[index].mGO.SetActive(visible);
    }

    // Check out UIButton2.current 
    public void         OnClickedTab()
    {
        // If no tab matches UIButton2.current, the index stays 0.
        int index = 0;
        for(int i = 0 ; i < size; i++)
        {
            if(mTabs[i].mButton == UIButton2.current)
                index = i;
        }

        if(index != mSelection)
        {
            mSelection = index;

            for (int i = 0; i < size; i++)
            {
                bool selected = i == mSelection;

                TweenAlpha.Begin(mTabs[i].mFrame.gameObject, 0.2f, selected ? 1 : 0);
                mTabs[i].mLabel.color = selected ? mActiveFontColor : mInactiveFontColor;
            }

            // The handlers run after the selection and colors have changed, so they can read the
            // new selection.
            foreach (EventDelegate ev in onChangeTab) { ev.Execute(); }
        }
    }
}
