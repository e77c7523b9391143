/*
 * Panel whose in and out transitions do nothing.
 */
using UnityEngine;

public class InvitePanel : UISystem
{
    protected override void TransitionIn()
    {
    }

    protected override void TransitionOut()
    {
    }
}
