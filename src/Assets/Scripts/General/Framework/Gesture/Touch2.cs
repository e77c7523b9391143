using UnityEngine;

// A touch as GestureCollector tracks it from UICamera presses
public class Touch2
{
    public int fingerId;
    public Vector2 position;
    public Vector2 deltaPosition;
    public Vector2 prevPosition;
}
