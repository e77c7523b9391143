/*
 * Empty MonoBehaviour; the file only brings in UnityEngine and the Calc alias.
 */
using UnityEngine;
using Calc = ProtoCalculateServer;

public class PlatoonRoomPanel : MonoBehaviour
{
}
