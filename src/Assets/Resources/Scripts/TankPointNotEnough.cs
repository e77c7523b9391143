/*
 * Go button for a ticket shortage: raises DiamondJumpPage, closes the open shortage popup and
 * opens the store on tickets.
 */
using UnityEngine;

public class TankPointNotEnough : MonoBehaviour
{

    public void OnButtonGotoClicked()
    {
        Events.Invoke(EventEnum.DiamondJumpPage);
        CurrencyShortage.instance.OnButtonCloseClicked();
        StorePanel.Show(Merchandise.Ticket, false);
    }

}
