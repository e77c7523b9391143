/*
 * Declares an empty component type that TankAnimation.LOD adds on demand.
 */
using UnityEngine;

public class TankLOD : MonoBehaviour
{
}
