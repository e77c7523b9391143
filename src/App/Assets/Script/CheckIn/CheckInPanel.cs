/*
 * A UISystem holding a mask, a wheel and two labels, with constants 7 and 1, whose transition
 * overrides do nothing.
 */
using UnityEngine;
using DataTable;

public class CheckInPanel : UISystem
{
    private const int numListedItems = 7;
    private const int numOutdatedItems = 1;

    public UIWidget mask;
    public UIWheel wheel;

    public UILabel accumulated;
    public UILabel longTerm;

    protected override void TransitionIn()
    {
        
    }

    protected override void TransitionOut()
    {
        
    }
}
