/*
 * Works the same way as the plain scope toggle, but entering scope sets four modifiers at once:
 * spread, damage, reload time and armor, each from its own formula. Leaving scope resets all four
 * to 0. The modifiers are created at 0 in Init and only their values change afterwards. Camera
 * zoom and button state change only on the owner's client.
 */
using System.IO;
using UnityEngine;

public class AbilityScopeVisor : AbilityBase
{
    AttributeModifier.TemporaryModifier mModSpread;
    AttributeModifier.TemporaryModifier mModDamage;
    AttributeModifier.TemporaryModifier mModReload;
    AttributeModifier.TemporaryModifier mModArmor;
    Formula mSpreadBuff = new Formula();
    Formula mDamageBuff = new Formula();
    Formula mReloadBuff = new Formula();
    Formula mArmorBuff = new Formula();
    bool mScoped;

    public AbilityScopeVisor()
    {
        
    }

	protected override void Init()
	{
        // Created once and kept for the life of the ability, so toggling only rewrites values and
        // never adds or removes modifiers.
        mModSpread = player.modifier.AddTemporaryModifier(AugmentType.Spread, 0, -1);
        mModDamage = player.modifier.AddTemporaryModifier(AugmentType.Damage, 0, -1);
        mModReload = player.modifier.AddTemporaryModifier(AugmentType.ReloadTime, 0, -1);
        mModArmor = player.modifier.AddTemporaryModifier(AugmentType.Armor, 0, -1);
	}
    protected override void SetupUI(AbilityControl ui)
    {
        ui.SetCallback(OnTrigger);
        ui.SetPassive(false);
    }

	protected override void TriggerOnServer(BinaryReader br)
    {
        // Enter/exit scope mode.
        mScoped = !mScoped;
        if(player.isLocalPlayer)
        {
            CameraController.zoomed = mScoped;
            if(mUI)
            {
                mUI.SetTriggered(mScoped);
            }
        }
        // Adjust spread/damage/reload/armor change.
        if(mScoped)
        {
            mModSpread.mValue = mSpreadBuff.Evaluate(player, null);
            mModDamage.mValue = mDamageBuff.Evaluate(player, null);
            mModReload.mValue = mReloadBuff.Evaluate(player, null);
            mModArmor.mValue = mArmorBuff.Evaluate(player, null);
        }
        else
        {
            mModSpread.mValue = 0;
            mModDamage.mValue = 0;
            mModReload.mValue = 0;
            mModArmor.mValue = 0;
        }
    }

    void OnTrigger()
    {
        // There is no ready check, so any press sends a toggle request carrying this ability's
        // kind.
        NetPacket request = NetPacket.Create(UserMessage.AbilityTrigger, false);
        request.Push(kind);
        Servers.Forward.Send(request, false);
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        // Only fields[0] is read, so a matched key with no fields throws.
        base.SerializeLine(key, fields);
        switch (key)
        {
        case "spread":
            mSpreadBuff.Read(fields[0]);
            break;
        case "damage":
            mDamageBuff.Read(fields[0]);
            break;
        case "reload":
            mReloadBuff.Read(fields[0]);
            break;
        case "armor":
            mArmorBuff.Read(fields[0]);
            break;
        }
    }
}
