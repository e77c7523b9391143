/*
 * An on-hit ability that gives marked shells a slow-shot trail and, when a marked shot damages
 * someone, slows them with a SpeedLimit modifier and the Frozen ailment.
 */
using UnityEngine;

public class AbilitySlowOnHit : AbilityOnHit
{
    private Formula mSlow = new Formula();
    private Formula mDuration = new Formula();

    public AbilitySlowOnHit()
    {
    }

    protected override void Init()
    {
        base.Init();
    }

    protected override void AttachTrail(Shell shell)
    {
        shell.SetTrailTemplate(ABM.Load<GameObject>("effects", "ability_multi_slow_shot"));
    }

    protected override void TakeEffect(Player hitPlayer)
    {
        // One duration value drives both effects, so with 2 seconds the modifier and the ailment
        // both last 2 seconds.
        float slowTime = mDuration.Evaluate(player, this);
        hitPlayer.modifier.AddTemporaryModifier(AugmentType.SpeedLimit, mSlow.Evaluate(player,this), slowTime);
        hitPlayer.ApplyAilment(AilmentType.Frozen, slowTime, Player.AilmentApplyMethod.Compare);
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
            case "slow": mSlow.Read(fields[0]); break;
            case "duration": mDuration.Read(fields[0]); break;
        }
    }
}
