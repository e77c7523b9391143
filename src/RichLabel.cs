/*
 * Keeps a text string and, each time it is set, copies it to the UILabel on the same object,
 * looking up the label only once.
 */
using UnityEngine;

public class RichLabel : MonoBehaviour
{
	string mText;
	public UIAtlas atlas;

	UILabel mLabel;
	
	public string text { get { return mText; } set { mText = value; Process(); } }

	void Process()
	{
		if (!mLabel) mLabel = GetComponent<UILabel>();
		if (mLabel) mLabel.text = mText;
	}
}
