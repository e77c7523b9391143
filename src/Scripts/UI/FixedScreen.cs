using UnityEngine;

// Virtual UI space of fixed height (UIRoot fixed size), origin at the screen centre.
public static class FixedScreen
{
    const int fixedHeight = 1080;

    public static int height { get { return fixedHeight; } }

    public static int width
    {
        get { return Screen.height > 0 ? Mathf.RoundToInt(fixedHeight * (float)Screen.width / Screen.height) : fixedHeight * 16 / 9; }
    }

    // x of a point that lies the given distance left of the right border
    public static float FromRightBorder(float distance)
    {
        return width * 0.5f - distance;
    }

    public static Vector2 ScreenPointToFixedSpace(Vector2 screenPos)
    {
        float s = Screen.height > 0 ? (float)fixedHeight / Screen.height : 1f;
        return new Vector2(screenPos.x * s - width * 0.5f, screenPos.y * s - height * 0.5f);
    }

    public static Vector2 ViewportPointToFixedSpace(Vector2 viewport)
    {
        return new Vector2((viewport.x - 0.5f) * width, (viewport.y - 0.5f) * height);
    }

    public static Vector2 FixedSpacePointToViewpoint(Vector2 point)
    {
        return new Vector2(point.x / width + 0.5f, point.y / height + 0.5f);
    }
}
