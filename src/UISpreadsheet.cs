/*
 * Builds a table from clones of a UISpreadsheetUnit template placed under its own object. Create
 * makes the object and stores the templates and layout. Colours must be set before AddKey and
 * Insert, because they are applied only when units are created. All keys must be added before any
 * Insert, because each Insert makes one unit per current key. With Major.Row, keys run along x and
 * entries go downward in y; Major.Column swaps the axes.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISpreadsheet : MonoBehaviour
{
	public enum Major { Column, Row }
	
	/// <summary>
	/// Describes one key (column or row). mWidth is its size along the key axis, and mUnit is its
	/// header unit, or null when headers are off.
	/// </summary>
	class Key
	{
		public string mName;
		public UISpreadsheetUnit mUnit;
		public float mWidth;
		public UIWidget.Pivot mPivot;
	}

	UISpreadsheetUnit mHeaderTemplate;
	UISpreadsheetUnit mTemplate;
	Major mMajor;
	bool mDisplayHeader;
	
	/// <summary>
	/// mWidth is the total extent of all keys, including separations. mHeight is the position of
	/// the next entry line, counting down from 0.
	/// </summary>
	float mWidth, mHeight;
	
	List<Key> mKeys = new List<Key>();
	List<List<UISpreadsheetUnit>> mEntries = new List<List<UISpreadsheetUnit>>();
	
	Color32 mHeaderColor = Color.white, 
			mBackgroundColor1 = Color.white, 
			mBackgroundColor2 = Color.white, 
			mTextColor = Color.white;
			
	public void SetHeaderColor(Color32 colheader)
	{
		mHeaderColor = colheader;
	}
	
	public void SetBackgroundColor(Color32 col1, Color32 col2)
	{
		mBackgroundColor1 = col1;
		mBackgroundColor2 = col2;
	}
	
	public void SetTextColor(Color32 col)
	{
		mTextColor = col;
	}
	
	public void AddKey(string name, float width, UIWidget.Pivot pivot = UIWidget.Pivot.Center)
	{
		// Separation is added only between keys, never before the first one.
		if (mKeys.Count > 0) mWidth += mTemplate.separation;

		Key keyNew = new Key();
		keyNew.mName = name;
		keyNew.mWidth = width;
		keyNew.mUnit = null;
		keyNew.mPivot = pivot;
		
		if (mDisplayHeader)
		{
			UISpreadsheetUnit element = Object.Instantiate(mHeaderTemplate.gameObject).GetComponent<UISpreadsheetUnit>();
			GameUtility.Parent(element.transform, transform);
			element.background.color = mHeaderColor;
			element.content.color = mTextColor;
			element.content.pivot = pivot;
			element.content.text = GameUtility.Bold(Localization2.Get(name));
			
			if (mMajor == Major.Row)
			{
				element.background.width = (int)width;
				// The header is centred on the running offset plus half its width. With keys of
				// 100 and 50 and separation 4, the centres are 50 and 104+25 = 129.
				element.transform.localPosition = new Vector3(mWidth + width * 0.5f, 0.0f, 0.0f);
				// The header line stays at 0, so the first entry sits one template height plus
				// separation below it. Each AddKey writes the same value here.
				mHeight = -mTemplate.background.height - mTemplate.separation;
			}
			else
			{
				element.background.height = (int)width;
				element.transform.localPosition = new Vector3(0.0f, mWidth + width * 0.5f, 0.0f);
				// In column mode the template's width is the step between entries.
				mHeight = -mTemplate.background.width - mTemplate.separation;
			}
			
			keyNew.mUnit = element;
		}

		mKeys.Add(keyNew);
		mWidth += width;
	}
	
	public void Insert(params string[] content)
	{
		List<UISpreadsheetUnit> arrayUnit = new List<UISpreadsheetUnit>();

		float pos = 0;
		// Entries alternate colours: even indices use col1 and odd ones use col2.
		Color32 col = (mEntries.Count % 2 == 0) ? mBackgroundColor1 : mBackgroundColor2;
		
		int curcontent = 0;
		
		for (int i = 0; i < mKeys.Count; i++)
		{
			UISpreadsheetUnit element = Object.Instantiate(mTemplate.gameObject).GetComponent<UISpreadsheetUnit>();
			element.background.color = col;
			element.content.color = mTextColor;
			element.content.pivot = mKeys[i].mPivot;
			if (element.contentOutline) element.contentOutline.pivot = mKeys[i].mPivot;
			GameUtility.Parent(element.transform, transform);
			
			arrayUnit.Add(element);
			
			// Strings are used in order; a template with contentRight takes two per unit, so 3
			// keys need 6 strings. Units left over keep the template's text.
			if (content.Length > curcontent)
			{
				element.content.text = content[curcontent];
				curcontent++;
				
				if (element.contentRight != null)
				{
					element.contentRight.color = mTextColor;
					element.contentRight.text = content[curcontent];
					curcontent++;
				}
			}
			
			if (i > 0)
			{
				// Cells in one entry are spaced 4 units apart.
				pos += 4;
			}
			
			if (mMajor == Major.Row)
			{
				element.background.width = (int)mKeys[i].mWidth;
				element.transform.localPosition = new Vector3(pos + mKeys[i].mWidth * 0.5f, mHeight, 0.0f);
			}
			else
			{
				element.background.height = (int)mKeys[i].mWidth;
				element.transform.localPosition = new Vector3(mHeight, pos + mKeys[i].mWidth * 0.5f, 0.0f);
			}

			pos += mKeys[i].mWidth;
		}

		if (mMajor == Major.Row)
		{
			// Moves the line for the next entry by one template size plus separation.
			mHeight -= mTemplate.background.height + mTemplate.separation;
		}
		else
		{
			mHeight -= mTemplate.background.width + mTemplate.separation;
		}
		
		mEntries.Add(arrayUnit);
	}
	
	public UISpreadsheetUnit Get(string key, int index = -1)
	{
		// Returns null when there are no entries. A negative or out-of-range index selects the
		// last entry.
		if (mEntries.Count <= 0) return null;
		
		List<UISpreadsheetUnit> buffer = null;
		
		if (index < 0 || index >= mEntries.Count)
		{
			buffer = mEntries[mEntries.Count - 1];
		}
		else
		{
			buffer = mEntries[index];
		}
		
		int idx = 0;
		for (; idx < mKeys.Count; idx++)
		{
			// Keys are matched by the raw name passed to AddKey, not by the localized header text.
			if (mKeys[idx].mName == key) break;
		}
		
		return buffer[idx];
	}
	
	/// <summary>
	/// Returns one entry's units in key order, or null when index is at or beyond the entry count.
	/// </summary>
	public List<UISpreadsheetUnit> GetEntry(int index)
	{
		if (index < mEntries.Count)
		{
			return mEntries[index];
		}
		
		return null;
	}
	
	/// <summary>
	/// Collects the unit at one key index from every entry, giving a whole column in Row mode;
	/// entries shorter than index are skipped.
	/// </summary>
	public List<UISpreadsheetUnit> GetAttribute(int index)
	{
		List<UISpreadsheetUnit> buffer = new List<UISpreadsheetUnit>();
		
		foreach (List<UISpreadsheetUnit> ls in mEntries)
		{
			if (index < ls.Count)
			{
				buffer.Add(ls[index]);
			}
		}
		
		return buffer;
	}
	
	public static UISpreadsheet Create(string name, UISpreadsheetUnit template, Major major, bool displayHeader, UISpreadsheetUnit headerTemplate = null)
	{
		// The new object has no parent; the caller places it.
		GameObject obj = new GameObject(name, typeof(UISpreadsheet));
		UISpreadsheet ss = obj.GetComponent<UISpreadsheet>();
		
		ss.mTemplate = template;
		// When no header template is given, headers use the body template.
		ss.mHeaderTemplate = (headerTemplate != null) ? headerTemplate : template;
		ss.mMajor = major;
		ss.mDisplayHeader = displayHeader;

		return ss;
	}
}
