/*
 * On a server trigger, reads a list of hit player ids, boosts the ultimate's charge once per id,
 * and sends a lightning effect along the turrets of the players that can still be found.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class AbilityChainAttack : AbilityBase
{
    private AbilityUltimate mUltimate;

    public AbilityChainAttack()
    {
    }

    protected override void Init()
    {
        // The ultimate is looked up once at init, and if the player has none, hits give no charge.
        mUltimate = player.GetUltimate();
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
        List<Transform> aTransList = new List<Transform>();

        // Message layout: an Int16 count followed by that many Int16 player ids.
        short aPlayerCount = br.ReadInt16();
        for (int i = 0; i < aPlayerCount; ++i)
        {
            short aPlayerID = br.ReadInt16();
            Player aPbj = Player.Get(aPlayerID);
            if (aPbj)
            {
                aTransList.Add(aPbj.tank.turret);
            }
            // Charge is boosted for every id read, including ids with no player found, so the gain
            // counts entries rather than collected turrets.
            if (mUltimate != null)
                mUltimate.BoostAsPerHit();
        }

        if (aPlayerCount > 0)
        {
            GameObject aChain = null;
            GameObject aChainOri = ABM.Load<GameObject>("effects", "ability_lightning_chain");
            if (aChainOri)
            {
                aChain = GameObject.Instantiate(aChainOri) as GameObject;
                aChain.transform.SetParent(aTransList[0], false);
            }
            if (aChain != null)
            {
                // Parenting without keeping world position places the chain at the first turret,
                // and detaching then keeps that world position so the chain can travel on its own.
                aChain.transform.SetParent(null);
                // The chain moves along the collected turrets with 200 as the movement argument
                // and destroys itself at the end.
                ChainedMovement.Begin(aChain, aTransList, 200).SetDestroyOnEnd(true);
            }
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);
    }
}
