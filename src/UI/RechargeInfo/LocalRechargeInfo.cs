/*
 * Subscribes to the recharge info load message with a handler that reads nothing from it.
 */
using System.IO;
using UnityEngine;

public class LocalRechargeInfo : MonoBehaviour
{
    void Start()
    {
        Servers.Forward.Subscribe(UserMessage.RechargeInfoLoad, OnMsgRechargeInfoLoad);
    }

    private void OnMsgRechargeInfoLoad(BinaryReader br)
    {
    }
}
