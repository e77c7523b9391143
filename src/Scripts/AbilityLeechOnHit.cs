/*
 * An on-hit ability that only swaps the trail of marked shells for a leeching one. Shot tracking
 * comes from AbilityOnHit, and the 'leech' value is read from config.
 */
using UnityEngine;

public class AbilityLeechOnHit : AbilityOnHit
{
    private Formula mLeech = new Formula();

    public AbilityLeechOnHit()
    {

    }

    protected override void Init()
    {
        base.Init();
    }

    protected override void AttachTrail(Shell shell)
    {
        // AbilityOnHit calls this only for shots flagged as effective.
        shell.SetTrailTemplate(ABM.Load<GameObject>("effects", "shell_leeching"));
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
            case "leech": mLeech.Read(fields[0]); break;
        }
    }
}
