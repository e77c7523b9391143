/*
 * Erosion grenade ability built on AbilityShoot, whose mCooldown and mDamage it inherits. Once
 * TriggerOnServer starts the cooldown, activation makes the owning client fire one
 * grenade-launcher shell with an erosion trail. A handler on the global Hit event then erodes
 * whoever that shell hits, giving them the Eroded ailment and an armor modifier for the configured
 * duration.
 */
using UnityEngine;
using Delegates;
using DataStructure;

public class AbilityErodeGrenade : AbilityShoot
{
    // Cooldown related
    Formula mCharge = new Formula();

    // Ability related
    Formula mErosion = new Formula();
    Formula mDuration = new Formula();

    public AbilityErodeGrenade()
	{
	}

    protected override void Init()
    {
        var cooldown = player.modifier.ModifyAttribute(AugmentType.AbilityCooldown, mCharge.Evaluate(player, this));
        // An unleash length of 0 means there is no sustained phase; the shot is fired at
        // activation.
        mCooldown.Setup(cooldown, 0);
		mCooldown.Reset();

        // The handler receives hits from every source, so OnHit does its own filtering by dealer
        // and source.
        Events.Subscribe<Player, ShellDamage>(EventEnum.Hit, OnHit);
    }

    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCooldownSystem(mCooldown);
        ui.SetCallback(OnTrigger);
        ui.SetPassive(false);
    }

    public override void Tick(float timeslice)
    {
        switch (mCooldown.Tick(RealTime.deltaTime))
        {
            case CooldownStatus.OnActivate:
                {
                    if (mUI) mUI.SetTriggered(true);
                    if (player.isLocalPlayer)
                    {
                        AbilityDisplay.DisplayAbility(this);
                        player.PlayerAbilityFireEffect(kind);
                        // The shell is dispatched only on the owning client; other clients only
                        // update their UI here.
                        DispatchWithType(WeaponType.GrenadeLauncher, false);
                    }
                    break;
                }

            case CooldownStatus.OnDeactivate:
                {
                    if (mUI) mUI.SetTriggered(false);
                    break;
                }
        }
    }
    protected override void TriggerOnServer(System.IO.BinaryReader br)
    {
        mCooldown.SetTriggered();
    }
    public override void SetShell(Shell shell)
    {
        // Replace the trail particle that contains our custom effect
        var template = ABM.Load<GameObject>("effects", "shell_erosion");
        // If the asset fails to load, the shell's trail is left as it was.
        if (template) {
            shell.SetTrailTemplate(template);
        }
    }
    void OnHit(Player dealer, ShellDamage damage)
    {
        // Both checks are needed: the dealer must be this ability's player, and the damage's
        // source data must equal this ability's kind. Hits from other sources or other players are
        // ignored.
        if (dealer == player && damage.mSourceData == kind)
        {
            var p = Player.Get(damage.mTakerId);
            if (p)
            {
                // The duration is evaluated once, so the ailment and the armor modifier get the
                // same length.
                var d = mDuration.Evaluate(player, this);
                p.ApplyAilment(AilmentType.Eroded, d, Player.AilmentApplyMethod.Compare);
                p.modifier.AddTemporaryModifier(AugmentType.Armor, mErosion.Evaluate(player, this), d);
            }
        }
    }
    protected override string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
    {
        desc = desc.Replace("[damage]", FormulaToStringDamage(mDamage, upgrade));
        desc = desc.Replace("[erosion]", FormulaToStringPercentage(mErosion, upgrade, true));
        desc = desc.Replace("[duration]", FormulaToString(mDuration, upgrade, "0.0"));
        return desc;
    }
    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);

        switch (key)
        {
            case "cooldown": mCharge.Read(fields[0]); break;
            case "damage": mDamage.Read(fields[0]); break;
            case "erosion": mErosion.Read(fields[0]); break;
            case "duration": mDuration.Read(fields[0]); break;
        }
    }
}
