/*
 * Holds a rate formula and a deflect formula from config and shows the rate as a percentage in the
 * description. Its init and server trigger do nothing.
 */
using System.IO;

public class AbilityDeflectOnHitTaken : AbilityBase
{
    private Formula mRate = new Formula();
    private Formula mDeflect = new Formula();

    protected override void Init()
    {
    }

    protected override void TriggerOnServer(BinaryReader br)
    {
    }

    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        // [rate] becomes the rate formula shown as a percentage for the given upgrade.
        desc = desc.Replace("[rate]", FormulaToStringPercentage(mRate, upgrade, true));
        return desc;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);
        switch (key)
        {
            case "rate": mRate.Read(fields[0]); break;
            case "deflect": mDeflect.Read(fields[0]); break;
        }
    }
}
