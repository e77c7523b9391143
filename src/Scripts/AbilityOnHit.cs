/*
 * Base for abilities that act on some shots: the server's trigger message says whether the next
 * shot is effective, and this class carries that flag from shot to shot. OnFire and OnFireLocal
 * add a trail to shells of an effective shot, and OnHit calls TakeEffect when such a shot damages
 * a player. A hit or a miss then rolls the pending flag into the current one. Subclasses override
 * AttachTrail and TakeEffect.
 */
using System;
using System.IO;

public class AbilityOnHit : AbilityBase
{
    /// <summary>
    /// mCurrentEffective applies to the shot in flight, and mNextEffective holds the server's word
    /// for the following shot.
    /// </summary>
    private bool mCurrentEffective;
    private bool mNextEffective;
    private bool mFirstShot = true;
    protected Formula mRate = new Formula();

#region Procedure

    public AbilityOnHit()
    {
    }

    protected override void Init()
    {
        // The handlers receive events for every player, so each one filters on its own player.
        Events.Subscribe<Synchronizer.Firing>(EventEnum.Fire, OnFire);
        Events.Subscribe<Shell, Int16>(EventEnum.FireLocal, OnFireLocal);
        Events.Subscribe<Player, DataStructure.ShellDamage>(EventEnum.Hit, OnHit);
        Events.Subscribe<Player>(EventEnum.MissShot, OnMissShot);
    }

#endregion

#region Effect

    private void OnFire(Synchronizer.Firing firing)
    {
        if (firing.mPlayer == player && firing.mIsAbility == false && mCurrentEffective)
        {
            if (firing.mShell)
            {
                AttachTrail(firing.mShell);
            }
        }
    }

    private void OnFireLocal(Shell shell, Int16 abilityKind)
    {
        // Locally fired shells count only for normal shots, where abilityKind is 0.
        if (player.isLocalPlayer && abilityKind == 0 && mCurrentEffective)
        {
            if (shell)
            {
                AttachTrail(shell);
            }
        }
    }

    private void OnHit(Player dealer, DataStructure.ShellDamage damage)
    {
        if (dealer == player && damage.mSource == DataStructure.ShellDamage.EKind.Receptor)
        {
            Player aHitPlayer = Player.Get(damage.mTakerId);
            // Zero-damage hits take no effect but still advance the flag below.
            if (aHitPlayer && mCurrentEffective && damage.mDamage > 0)
            {
                TakeEffect(aHitPlayer);
            }
            // Each resolved shot moves the pending flag into the current one, so if the server
            // says yes and then no, shot 1 is effective and shot 2 is not.
            mCurrentEffective = mNextEffective;
        }
    }

    private void OnMissShot(Player dealer)
    {
        if (dealer == player)
        {
            mCurrentEffective = mNextEffective;
        }
    }

    protected virtual void AttachTrail(Shell shell)
    {
    }

    protected virtual void TakeEffect(Player hitPlayer)
    {
    }

#endregion

#region Paremeter Control

    protected override void TriggerOnServer(BinaryReader br)
    {
        // Any positive Int16 marks the next shot as effective, and zero or a negative value does
        // not.
        mNextEffective = br.ReadInt16() > 0;

        // On the first message there is no earlier shot to wait for, so the flag applies at once
        // instead of after a hit or miss.
        if (mFirstShot)
        {
            mCurrentEffective = mNextEffective;
        }

        mFirstShot = false;
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);
        switch (key)
        {
            case "rate": mRate.Read(fields[0]); break;
        }
    }

#endregion
}
