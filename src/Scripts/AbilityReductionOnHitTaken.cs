/*
 * Shows a short effect on the player's model each time it takes a hit while the server's last
 * message left the ability active. The rate and reduction formulas are only read from config here.
 */
using UnityEngine;
using System;
using System.IO;

public class AbilityReductionOnHitTaken : AbilityBase
{
    private bool mTriggered;
    private Formula mRate = new Formula();
    private Formula mReduction = new Formula();

    protected override void Init()
    {
        // HitTaken is raised for every player, so the handler checks that the taker is this
        // ability's player.
        Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.HitTaken, OnHitTaken);
    }

    private void OnHitTaken(Player taker, DataStructure.ShellDamage damage)
    {
        if (taker == player && mTriggered)
        {
            GameObject aEffect = ABM.Load<GameObject>("effects", "ability_reduction_on_hit_taken");
            if (aEffect)
            {
                GameObject effectObj = GameObject.Instantiate(aEffect) as GameObject;
                effectObj.transform.SetParent(player.model.transform, false);
                // Each hit gets its own half-second effect, so quick hits overlap separate
                // effects.
                GameObject.Destroy(effectObj, 0.5f);
            }
        }
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
        // A positive Int16 turns it on and zero or a negative value turns it off, and the state
        // holds until the next message.
        mTriggered = br.ReadInt16() > 0;
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);
        switch (key)
        {
            case "rate": mRate.Read(fields[0]); break;
            case "reduction": mReduction.Read(fields[0]); break;
        }
    }
}
