/*
 * On enable, sizes the widget to the screen width minus the left and right margins and places it
 * between them, adjusting for its pivot. It also sets a panel's clip width and, when
 * anchorCollider is set, the box collider width.
 */
using UnityEngine;

public class AnchoredWidth : MonoBehaviour
{

    [SerializeField] float left;
    [SerializeField] float right;
    [SerializeField] bool anchorCollider = false;

    void OnEnable()
    {
        Anchor();
    }

    void Anchor()
    {
        float width = (FixedScreen.width - left - right);
        UIWidget widget = GetComponent<UIWidget>();
        if (widget)
        {
            widget.width = (int)width;
            Vector3 pos = transform.localPosition;
            // Centre x first. With screen 800, left 100 and right 50: width 650 and centre 100 +
            // (650 - 800)/2 = 25. A left pivot then gives 25 - 325 = -300, which is 100 in from
            // the edge at -400.
            pos.x = left + (width - FixedScreen.width) / 2;
            switch (widget.pivot)
            {
                case UIWidget.Pivot.TopLeft:
                case UIWidget.Pivot.Left:
                case UIWidget.Pivot.BottomLeft:
                    pos.x -= width / 2;
                    break;
                case UIWidget.Pivot.TopRight:
                case UIWidget.Pivot.Right:
                case UIWidget.Pivot.BottomRight:
                    pos.x += width / 2;
                    break;
            }
            transform.localPosition = pos;
        }
        UIPanel panel = GetComponent<UIPanel>();
        if (panel)
        {
            Vector4 clipping = panel.baseClipRegion;
            // Only the clip width changes; the clip centre stays where it was.
            clipping.z = width;
            panel.baseClipRegion = clipping;
        }
        if (anchorCollider)
        {
            BoxCollider bc = GetComponent<BoxCollider>();
            if (bc)
            {
                Vector3 size = bc.size;
                size.x = width;
                bc.size = size;
            }
        }
    }
}
