/*
 * UISystem subclass whose TransitionIn and TransitionOut overrides both do nothing.
 */
using UnityEngine;

public class Platoons : UISystem
{
    protected override void TransitionIn()
    {
    }

    protected override void TransitionOut()
    {
    }
}
