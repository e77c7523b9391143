/*
 * An on-hit ability that gives marked shells an incinerate trail and burns the player a marked
 * shot lands on. AbilityOnHit decides which shots are marked and calls AttachTrail and TakeEffect
 * at the right moments.
 */
using UnityEngine;

public class AbilityBurnOnHit : AbilityOnHit
{
    private Formula mDot = new Formula();
    private Formula mDotTimes = new Formula();
    private Formula mDotInterval = new Formula();

    public AbilityBurnOnHit()
    {
    }

    protected override void Init()
    {
        base.Init();
    }

    protected override void AttachTrail(Shell shell)
    {
        shell.SetTrailTemplate(ABM.Load<GameObject>("effects", "ability_incinerate"));
    }

    protected override void TakeEffect(Player hitPlayer)
    {
        // The burn length is the interval times the tick count, so an interval of 0.5 with 6 ticks
        // gives 3 seconds for both the ailment and the visual.
        float aTotalTime = mDotInterval.Evaluate(player, this) * mDotTimes.Evaluate(player, this);
        GameObject aAilmentObj = ABM.Load<GameObject>("effects", "ability_firebomb");
        if (hitPlayer != null)
        {
            if (aAilmentObj != null)
            {
                var effectObj = GameObject.Instantiate(aAilmentObj) as GameObject;
                effectObj.transform.SetParent(hitPlayer.model.transform, false);
                // The firebomb visual is attached to the target's model and destroyed when the
                // burn ends.
                GameObject.Destroy(effectObj, aTotalTime);
            }
            // The Burned ailment uses the Compare method and the same total time.
            hitPlayer.ApplyAilment(AilmentType.Burned, aTotalTime, Player.AilmentApplyMethod.Compare);
        }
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
            // Only the first field of each key is read, and base keys are handled before these.
            case "dot": mDot.Read(fields[0]); break;
            case "dottimes": mDotTimes.Read(fields[0]); break;
            case "dotinterval": mDotInterval.Read(fields[0]); break;
        }
    }
}
