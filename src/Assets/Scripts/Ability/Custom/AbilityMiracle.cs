/*
 * Plays this ability's effects and ultimate charge when it triggers on the server. TriggerOnServer
 * attaches the main effect to the player model. When the invulnerability duration is positive, it
 * adds a second effect for that long. It then advances the player's ultimate cooldown by the
 * ult_charge value. Threshold, healing, invulnerability and charge formulas come from config, and
 * healing and threshold appear in the description as percentages.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public class AbilityMiracle : AbilityBase
{
	Formula mThreshold = new Formula();
	Formula mHealing = new Formula();
	Formula mInvulnerableDuration = new Formula();
	Formula mUltimateCharge = new Formula();

	public AbilityMiracle()
	{

	}

	protected override void Init()
	{
	}

	protected override void Clear()
	{
		base.Clear();
	}
    
    protected override void TriggerOnServer(BinaryReader br)
	{
        GameObject effect = InstantiateEffect("ability_miracle");
        // Passing false keeps the effect at its local offset under the model rather than its world
        // position.
        effect.transform.SetParent(player.model.transform, false);
        
        float duration = mInvulnerableDuration.Evaluate(player, this);
        // The 0.01 s floor treats zero or tiny durations as no invulnerability, so no second
        // effect is spawned.
        if (duration > 0.01f)
        {
            GameObject effect2 = InstantiateEffect("ability_miracle_3");
            if (effect2)
            {
                effect2.transform.SetParent(player.model.transform, false);
            }

            // The delayed Destroy removes the second effect once the invulnerable time has passed,
            // e.g. 1.5 s after the trigger.
            UnityEngine.Object.Destroy(effect2, duration);
        }

        // The value goes to AccelerateCooldownByRatio; players without an ultimate are skipped.
        float chargePerSec = mUltimateCharge.Evaluate(player, this);
        var ult = player.GetUltimate();
        if (ult != null)
        {
            ult.AccelerateCooldownByRatio(chargePerSec);
        }
	}

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[healing]", FormulaToStringPercentage(mHealing, upgrade));
        desc = desc.Replace("[threshold]", FormulaToStringPercentage(mThreshold, upgrade));

        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        switch (key)
        {
            case "threshold":
                {
                    mThreshold.Read(fields[0]);
                    break;
                }

            case "healing":
                {
                    mHealing.Read(fields[0]);
                    break;
                }

            // The config key is "invulnerable", which fills mInvulnerableDuration.
            case "invulnerable":
                {
                    mInvulnerableDuration.Read(fields[0]);
                    break;
                }

            case "ult_charge":
                {
                    mUltimateCharge.Read(fields[0]);
                    break;
                }
        }
    }
};
