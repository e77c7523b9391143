/*
 * Shows a tank kind's localized handbook text; a kind with no table entry keeps the previous text.
 */
using UnityEngine;

public class TankHandbookPage : MonoBehaviour
{
    public UILabel mContent;

	public void Show(short tankKind)
    {
        TankHandbookTable.Data data = TankHandbookTable.Get(tankKind);
        if (data != null)
        {
            mContent.text = Localization2.Get(data.mHandbook);
        }
    }

    public void OnBtnClose()
    {
        UIHider.Hide(this.transform);
    }
}
