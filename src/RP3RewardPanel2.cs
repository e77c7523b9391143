/*
 * Builds one item row for each reward in the report under the grid, then repositions the grid.
 * Start reads ReportPanel3.instance, which ReportPanel3 sets in its Awake.
 */
using UnityEngine;
using DataStructure;

using Protocol = GameProtocol.GameReportInfoProtocol;

public class RP3RewardPanel2 : MonoBehaviour
{
	public GameObject pItem;
	public UIGrid pGrid;
	
	void Start ()
	{
		Debug.Log("RP3RewardPanel2.Start " + ReportPanel3.instance);
		Debug.Log("RP3RewardPanel2.Start " + ReportPanel3.instance.GameReportData);
		GameReport.Spreadsheet data = ReportPanel3.instance.GameReportData;
        for (int i = 0; i < data.mRewards.Length; i++)
        {
            GameObject go = GameObject.Instantiate( pItem ) as GameObject;
            go.transform.SetParent( pGrid.transform, false );

            go.GetComponent<RP3RewardItem>().Setup( data.mRewards[i] );
        }
		pGrid.Reposition();
	}
}
