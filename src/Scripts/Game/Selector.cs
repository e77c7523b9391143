/*
 * A horizontal pager. Options sit side by side in container, spaced by the template widget's
 * width. The container slides so the option at index value sits at the origin. The left and right
 * buttons step value within 0 to options-1 with an OscillatePosition transition; at either end
 * they play a bounce using stuckAnimIntensity.
 */
using UnityEngine;

public class Selector : MonoBehaviour
{
    public SelectorOption optionTemplate;
    public Transform container;
    public float stuckAnimIntensity;
    public float indent;

    private int mValue;
    private float mWidth;
    private int mOptions;

    public int value
    {
        get { return mValue; }
        // The setter snaps at once, with no animation and no range check.
        set { mValue = value;
            Vector3 pos = container.localPosition;
            pos.x = -mValue * mWidth;
            container.localPosition = pos;
        }
    }

    public int options
    {
        get { return mOptions; }
    }

    public SelectorOption AddOption()
    {
        SelectorOption newOption = null;
        // The first call reuses the template itself as option 0 and records its width. Later
        // options are clones parented to container, so the template is expected to sit there
        // already.
        if(mOptions == 0)
        {
            newOption = optionTemplate;
            mWidth = optionTemplate.GetComponent<UIWidget>().width;
        }
        else
        {
            GameObject go = (GameObject)Instantiate(optionTemplate.gameObject);
            newOption = go.GetComponent<SelectorOption>();
            GameUtility.Parent(go.transform, container);
        }

        Vector3 pos = optionTemplate.transform.localPosition;
        // Option n sits at the template x plus n·width; a width of 200 gives 0, 200, 400.
        pos.x += mWidth * (float)mOptions;
        newOption.transform.localPosition = pos;
        mOptions++;

        return newOption;
    }

    public void OnButtonLeft()
    {
        if(mValue > 0)
        {
            --mValue;
            StartTransition();
        }
        else
        {
            // The page does not change; the container oscillates around it with a push whose sign
            // is opposite for the right button.
            StuckAnimation(stuckAnimIntensity);
        }
    }

    public void OnButtonRight()
    {
        if (mValue < (mOptions - 1))
        {
            ++mValue;
            StartTransition();
        }
        else
        {
            StuckAnimation(-stuckAnimIntensity);
        }
    }
    void StuckAnimation(float speed)
    {
        Vector3 pos = container.localPosition;
        pos.x = -mValue * mWidth;
        OscillatePosition.Begin(container.gameObject, pos, new Vector3(speed, 0, 0));
    }
    void StartTransition()
    {
        Vector3 pos = container.localPosition;
        pos.x = -mValue * mWidth;
        OscillatePosition.Begin(container.gameObject, pos, Vector3.zero);
    }
}
