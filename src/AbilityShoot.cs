/*
 * A base class for abilities that fire shells. Dispatch and DispatchWithType aim from the cannon
 * toward the aimed point and scale speed by the ShellSpeed augment. They send the shell out
 * through Synchronizer, set its target and range, and then call the SetShell hook. OnTrigger sends
 * the standard shoot message when the cooldown is ready, and subclasses may replace it.
 */
using UnityEngine;

public class AbilityShoot : AbilityBase
{
	protected Formula mSpeed = new Formula();
	protected Formula mDamage = new Formula();
	protected CooldownSystem mCooldown = new CooldownSystem();

	protected override void Init()
	{
	}

	protected void Dispatch(bool overrideRange = false, float overriddenRange = 0f)
	{
		Vector3 target = AimingController.aimedCenter;
		// Under touch control, a completed lock-on replaces the aim point with the locked object's
		// position.
		if (Defines.TouchControl && AimingController.lockon != null && AimingController.lockonComplete)
		{
			target = AimingController.lockon.transform.position;
		}
		Vector3 end = target - player.tank.cannonPosition;
		Vector3 direction = end.normalized;
		float speed = mSpeed.Evaluate(player, this);
		speed = player.modifier.ModifyAttribute(AugmentType.ShellSpeed, speed);
		Shell shell = Synchronizer.DispatchShell(-1, player, -1, this, player.tank.cannonPosition, direction, speed, WeaponType.MainGun);
		if(shell != null)
		{
			shell.SetTarget(null, target);
			// Grenade-launcher shells get no range. Other shells use overriddenRange when
			// overrideRange is set, and otherwise the tank's range passed through the Range
			// augment.
			if(shell.weaponType != WeaponType.GrenadeLauncher)
			{
				if(overrideRange)
				{
					shell.SetRange(overriddenRange);
				}
				else
				{
					shell.SetRange(player.modifier.ModifyAttribute(AugmentType.Range, tankData.mRange));
				}
			}
		    SetShell(shell);
		}
	}

    /// <summary>
    /// This works like Dispatch but takes a chosen weapon type and ignores touch lock-on. A grenade
    /// launcher takes its speed from the first weapon's dispatch speed instead of mSpeed.
    /// </summary>
    protected void DispatchWithType(WeaponType type, bool overrideRange = false, float overriddenRange = 0f)
	{
        Vector3 target = AimingController.aimedCenter;
		Vector3 end = target - player.tank.cannonPosition;
		Vector3 direction = end.normalized;
        float speed = 0f;
        if(type == WeaponType.GrenadeLauncher)
        {
            speed = player.weapons[0].mDispatchSpeed;
        }
        else
        {
            speed = mSpeed.Evaluate(player, this);
        }
        speed = player.modifier.ModifyAttribute(AugmentType.ShellSpeed, speed);
        Shell shell = Synchronizer.DispatchShell(-1, player, -1, this, player.tank.cannonPosition, direction, speed, type);
		if(shell != null)
		{
			shell.SetTarget(null, target);
            if (shell.weaponType != WeaponType.GrenadeLauncher)
            {
                if (overrideRange)
                {
                    shell.SetRange(overriddenRange);
                }
                else
                {
                    shell.SetRange(player.modifier.ModifyAttribute(AugmentType.Range, tankData.mRange));
                }
            }
		    SetShell(shell);
		}
	}

    protected virtual void OnTrigger()
	{
		if (!mCooldown.ready)
		{
			return;
		}
        SendShootMessage(false);
	}
}
