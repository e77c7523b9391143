/*
 * A UISystem subclass whose TransitionIn and TransitionOut overrides do nothing.
 */
using UnityEngine;
using DataStructure;
public class ChestRewards : UISystem
{
    protected override void TransitionIn()
    {
    }

    protected override void TransitionOut()
    {
    }
}
