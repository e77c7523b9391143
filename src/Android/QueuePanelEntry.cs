using UnityEngine;

/// <summary>
/// Exposes two labels and two sprites as public fields, with no behaviour of its own.
/// </summary>
public class QueuePanelEntry : MonoBehaviour
{
    public UILabel      key;
    public UILabel      value;
    public UISprite     sprite1;
    public UISprite     sprite2;
}
