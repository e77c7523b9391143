/*
 * At Start, scales the object uniformly so its widget fits the fixed screen width minus both
 * margins, up to maxWidth; only the ContainWidth style sets a scale.
 */
using UnityEngine;

public class UIScaler : MonoBehaviour 
{
    public enum Style
    {
        ContainWidth,
        ContainHeight,
    }
    public Style    style;
    public int      maxWidth;
    public int      margin;

	void Start()
	{
	    Scale();	
	}

    void    Scale()
    {
        UIWidget widget = GetComponent<UIWidget>();

        Style s = style;
        switch(s)
        {
            case Style.ContainWidth:
            {
        	    int width   = FixedScreen.width - margin * 2;
                width = Mathf.Min(maxWidth, width);
                
                // With screen 1280, margin 40, maxWidth 1000 and widget width 500, the width is
                // min(1000, 1200) = 1000 and the scale is 2.
                float scale = (float)width / widget.width;
                // If the margins leave no positive width, the scale falls back to screen width
                // divided by maxWidth.
                if(scale <= 0)  scale = (float)FixedScreen.width / maxWidth;

                transform.localScale = Vector3.one * scale;
            }
            break;
        }

    }
}
