using UnityEngine;

/// <summary>
/// This class has no members, so adding it changes no behaviour.
/// </summary>
public class GunRetraction : MonoBehaviour
{
}
