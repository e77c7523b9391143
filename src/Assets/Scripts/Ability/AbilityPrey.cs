/// <summary>
/// Passive buff that adds a timed damage modifier whenever its owner scores a kill. Init hooks
/// OnKill to the global Kill event, OnKill filters for the owner, and both the amount and the
/// length come from the 'damage' and 'duration' lines read by SerializeLine.
/// </summary>
public class AbilityPrey : AbilityBase
{
    Formula mDuration = new Formula();
    Formula mDamageBuff = new Formula();

    protected override void Init()
    {
        Events.Subscribe<Player, Player>(EventEnum.Kill, OnKill);
    }

    void OnKill(Player killer, Player victim)
    {
        // Increase damage of the player for a short duration
        if(killer == player)
        {
            // Each qualifying kill calls AddTemporaryModifier again, with the amount and length
            // evaluated at the moment of that kill.
            player.modifier.AddTemporaryModifier(AugmentType.Damage, mDamageBuff.Evaluate(player, this), mDuration.Evaluate(player, this));
        }
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade = null)
    {
        desc = desc.Replace("[damage]", FormulaToStringPercentage(mDamageBuff, upgrade, false));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        // Only fields[0] is read for each matched key.
        base.SerializeLine(key, fields);
        switch (key)
        {
        case "duration":
            mDuration.Read(fields[0]);
            break;
        case "damage":
            mDamageBuff.Read(fields[0]);
            break;
        }
    }

}
