/*
 * Pins this object to one edge of the FixedScreen area. GetAnchoredPosition keeps the current
 * local position and replaces only y (for Top or Botom) or only x (for Left or Right). The new
 * value is that screen edge moved inward by distance, plus width × coeff when linear is set. Start
 * applies the result once when anchorOnStart is true.
 */
using UnityEngine;

public class AnchoredToCamera : MonoBehaviour
{
    public enum Type
    {
        Top,
        Botom,
        Left,
        Right,
    }

    public Type type;
    public float distance;
    public bool linear;
    public float coeff;
    public bool anchorOnStart = true;

    private void Start()
    {
       if (anchorOnStart) Anchor();
    }
    
    private void Anchor()
    {
        transform.localPosition = GetAnchoredPosition();
    }

    public Vector3 GetAnchoredPosition()
    {
        Vector3 pos = transform.localPosition;

        float dist = distance;
        // Example: distance 20, linear on, coeff 0.05 and a screen width of 800 give dist = 20 +
        // 40 = 60.
        if (linear) dist += FixedScreen.width * coeff;

        switch (type)
        {
            case Type.Top:
                // With a screen height of 600 the top edge is at y 300, so a dist of 60 places the
                // object at y 240.
                pos.y = (FixedScreen.height * 0.5f) - dist;
                break;
            case Type.Botom:
                pos.y = (-FixedScreen.height * 0.5f) + dist;
                break;
            case Type.Left:
                pos.x = (-FixedScreen.width * 0.5f) + dist;
                break;
            case Type.Right:
                pos.x = (FixedScreen.width * 0.5f) - dist;
                break;
        }

        return pos;
    }
}
