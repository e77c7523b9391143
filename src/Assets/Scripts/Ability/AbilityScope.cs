/*
 * Toggles a scoped mode with each trigger message. Entering scope sets a spread modifier from the
 * 'spread' formula and leaving sets it back to 0. On the owner's client, the camera zoom and
 * button state follow the toggle. OnTrigger sends the request without any cooldown check.
 */
using System.IO;
using UnityEngine;

public class AbilityScope : AbilityBase
{
    AttributeModifier.TemporaryModifier mMod;
    Formula mSpread = new Formula();
    bool mScoped;

    public AbilityScope()
    {
        
    }

	protected override void Init()
	{
        // Kept so the toggle can rewrite its value; it starts at 0, matching mScoped starting
        // false.
        mMod = player.modifier.AddTemporaryModifier(AugmentType.Spread, 0, -1);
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
        // Adjust spread change.
        if(mScoped)
        {
            mMod.mValue = mSpread.Evaluate(player, null);
        }
        else
        {
            mMod.mValue = 0;
        }
    }

    void OnTrigger()
    {
        NetPacket request = NetPacket.Create(UserMessage.AbilityTrigger, false);
        request.Push(kind);
        // Sends only the ability kind; any press sends a toggle request.
        Servers.Forward.Send(request, false);
    }

    protected override void SerializeLine(string key, string[] fields)
    {
        base.SerializeLine(key, fields);
        switch (key)
        {
        case "spread":
            mSpread.Read(fields[0]);
            break;
        }
    }
}
