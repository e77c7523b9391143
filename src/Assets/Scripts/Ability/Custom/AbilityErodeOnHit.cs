/*
 * An on-hit ability that lowers the hit player's armor for a time and marks them Eroded. It builds
 * on AbilityOnHit, overriding the trail attached to shells and the effect applied to the hit
 * player. Its erosion and duration keys are read after the base class has parsed its own.
 */
using UnityEngine;
using System.Xml.Serialization;

public class AbilityErodeOnHit : AbilityOnHit
{
    Formula mErosion = new Formula();
    Formula mDuration = new Formula();

    public AbilityErodeOnHit()
    {

    }

    protected override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Replaces the shell's trail with the erosion trail loaded from the "effects" bundle.
    /// </summary>
    protected override void AttachTrail(Shell shell)
    {
        shell.SetTrailTemplate(ABM.Load<GameObject>("effects", "shell_erosion"));
    }

    protected override void TakeEffect(Player hitPlayer)
    {
        // Evaluated once and shared by the Armor modifier and the Eroded ailment.
        var duration = mDuration.Evaluate(player, this);
        hitPlayer.modifier.AddTemporaryModifier(AugmentType.Armor, mErosion.Evaluate(player, this),
            duration);

        hitPlayer.ApplyAilment(AilmentType.Eroded, duration, Player.AilmentApplyMethod.Compare);
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        // mRate is inherited from AbilityOnHit.
        desc = desc.Replace("[rate]", FormulaToStringPercentage(mRate, upgrade));
        desc = desc.Replace("[erosion]", FormulaToStringPercentage(mErosion, upgrade, true));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade));

        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        // Base parsing runs first, so AbilityOnHit's own keys are still read.
        base.SerializeLine(key, fields);

        switch (key)
        {
            case "erosion":
                {
                    mErosion.Read(fields[0]);
                    break;
                }

            case "duration":
                {
                    mDuration.Read(fields[0]);
                    break;
                }
        }
    }
};
