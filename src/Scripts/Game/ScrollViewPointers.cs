/*
 * Every frame, shows each arrow only while the scroll view content reaches more than 5 units past
 * the panel's clipped edge on that side.
 */
using UnityEngine;

public class ScrollViewPointers : MonoBehaviour
{
    public UIScrollView scrollView;
    public UIPanel panel;

    public UIWidget leftArrow;
    public UIWidget rightArrow;

    void Update()
    {
        Vector4 clip = panel.finalClipRegion;
        int width = Mathf.RoundToInt(clip.z);
        // Forces the width to an even number so the half-width is whole. A width of 301 becomes
        // 300, giving edges at clip.x ± 150.
        if ((width & 1) != 0) --width;
        float halfPanelWidth = width * 0.5f;
        halfPanelWidth = Mathf.Round(halfPanelWidth);
        float panelLeft = clip.x - halfPanelWidth;
        float panelRight = clip.x + halfPanelWidth;

        Bounds scrollViewBounds = scrollView.bounds;
        Vector2 scrollViewMin = scrollViewBounds.min;
        Vector2 scrollViewMax = scrollViewBounds.max;
        leftArrow.enabled = panelLeft > (scrollViewMin.x + 5f);
        rightArrow.enabled = panelRight < (scrollViewMax.x - 5f);
    }
}
