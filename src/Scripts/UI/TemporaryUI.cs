/*
 * Empty component that works only as a marker.
 */
using UnityEngine;

public class TemporaryUI : MonoBehaviour 
{
}
