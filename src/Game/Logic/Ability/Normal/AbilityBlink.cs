/*
 * Declares an ability whose Init does nothing, adding no behaviour here.
 */
using UnityEngine;

public class AbilityBlink : AbilityBase
{
    public AbilityBlink()
    {
    }

    protected override void Init()
    {
    }
}
