/*
 * Slides currency widgets between a hidden height and a shown height, and tracks which set is
 * visible. Set picks the items, with gold and diamond as the default. TransitionTo animates
 * dropped items down to invisibleLoc, then places the new set in order along x before raising it
 * to visibleLoc.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoHidingResourceBar : MonoBehaviour
{
    public GameObject silver;
    public GameObject gold;
    public GameObject ticket;
    public GameObject diamond;
	public GameObject experience;

    public float invisibleLoc;
    public float visibleLoc;

    /// <summary>
    /// "|---money here---|----------gold here-----------|---diamond here---|"  would be [0,box1.width,-box2.width]]
    /// """""""""""|                       |-------------|""""""""""""
    /// the defule size would be [0,1.0,-1.0]
    /// </summary>
    /// <value>The arrangement.</value>
    public float[] arrangement;

    private float mIndent;

    private List<GameObject> mCurrent = new List<GameObject>();

    public void Set(float indent = 0)
    {
        mIndent = indent;
        List<GameObject> items = new List<GameObject>();
        items.Add(gold);
        items.Add(diamond);
        TransitionTo(items);
    }

    public void Set(float indent, params Currency[] currency)
    {
        mIndent = indent;
        List<GameObject> items = PrepareItems(currency);

        TransitionTo(items);
    }

    /// <summary>
    /// Only Gold and Diamond map to widgets; any other currency value is skipped, so the result may
    /// be shorter than the input.
    /// </summary>
    private List<GameObject> PrepareItems(params Currency[] currency)
    {
        List<GameObject> result = new List<GameObject>();

        for (int i = 0; i < currency.Length; i++)
        {
            switch (currency[i])
            {
                case Currency.Gold:
                    result.Add(gold);
                    break;
                case Currency.Diamond:
                    result.Add(diamond);
                    break;
                default:
                    break;
            }
        }

        return result;
    }

    private void TransitionTo(List<GameObject> items)
    {
        List<GameObject> prev = mCurrent;
        mCurrent = items;

        if (prev.Count > 0)
        {
            foreach (var item in prev)
            {
                // Items kept between sets stay up; only the items leaving are sent down.
                if (!mCurrent.Contains(item))
                {
                    Vector3 s = item.transform.localPosition;
                    s.y = invisibleLoc;

                    OscillatePosition.Begin(item, s, Vector3.zero);
                }
            }
        }

        if (mCurrent.Count > 0)
        {
            for (int i = 0; i < mCurrent.Count; i++)
            {
                GameObject item = mCurrent[i];

                Vector3 s = item.transform.localPosition;
                // x comes from the item's position in the list: with arrangement [0, 1, -1] and
                // indent 5, the second item lands at x = 6. arrangement needs an entry for every
                // item.
                s.x = arrangement[i] + mIndent;
                
                // Newly added items first snap to the hidden height so they rise into view instead
                // of sliding from their old spot.
                if (!prev.Contains(item))
                {
                    s.y = invisibleLoc;
                    item.transform.localPosition = s;
                }

                s.y = visibleLoc;

                OscillatePosition.Begin(item, s, Vector3.zero);
            }
        }
    }
}
