/*
 * On each server trigger, adds a temporary ReloadTime modifier to its player, with its strength
 * from the 'reload' formula and its length from the 'duration' formula.
 */
using UnityEngine;
using System.IO;

public class AbilityReloadSpeedOnHitTaken : AbilityBase
{
    private Formula mRate = new Formula();
    private Formula mReloadBuff = new Formula();
    private Formula mDuration = new Formula();

    protected override void Init()
    {
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
        // Both formulas are evaluated at trigger time, no data is read from the message, and the
        // rate formula is not used here.
        player.modifier.AddTemporaryModifier(AugmentType.ReloadTime, mReloadBuff.Evaluate(player,this), mDuration.Evaluate(player,this));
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
            case "reload": mReloadBuff.Read(fields[0]); break;
            case "duration": mDuration.Read(fields[0]); break;
        }
    }
}
