/*
 * Shows one of twelve localized loading tips, picked at random.
 */
using UnityEngine;

public class LoadingTips : MonoBehaviour
{
	const int numTips = 12;

	public UILabel label;

	void Start()
	{
		int idx=Random.Range(0,numTips);
		label.text=Localization2.GetBold("loading_tips_"+idx);
	}
}
