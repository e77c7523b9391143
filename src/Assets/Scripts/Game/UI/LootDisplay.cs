/*
 * Sets the silver and experience labels to a bold zero when Set is called.
 */
using UnityEngine;

public class LootDisplay : MonoBehaviour
{

    public UILabel silver;
    public UILabel exp;

    public void Set( GameReport.Spreadsheet spreadsheet )
    {
        silver.text = "[b]0[/b]";

        exp.text = "[b]0[/b]";
    }
}
