/*
 * Go button of the diamond shortage popup: raises DiamondJumpPage, closes the open popup and opens
 * the store on diamonds.
 */
using UnityEngine;

public class DiamondNotEnough : MonoBehaviour
{
    public void OnButtonGotoClicked()
    {
        Events.Invoke(EventEnum.DiamondJumpPage);
        CurrencyShortage.instance.OnButtonCloseClicked();
        StorePanel.Show(Merchandise.Diamond, false);
    }
}
