/*
 * Holds the sprite and labels of one table cell; UISpreadsheet reads separation from its templates
 * as the spacing step.
 */
using UnityEngine;

public class UISpreadsheetUnit : MonoBehaviour
{
	public UISprite background;
	public UILabel content;
	public UILabel contentRight;
	public UILabel contentOutline;
	
	public int separation;
}
