/*
 * Shows a row of indicator sprites in a UIGrid. The template itself is entry 0, and clones of it
 * fill the rest. Setup sizes the row and resets all default colours. Set tweens one index to
 * highlightColor and every other index to its stored default. AlternateDefaultColor changes one
 * default, which applies from the next Set.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIKnot : MonoBehaviour
{
	public UIGrid grid;
	public UISprite template;
	public Color highlightColor;
	public Color normalColor;
	
	Color[]		mDefaultColors;
	List<UISprite>	mCollection = new List<UISprite>();
	
	public void Setup (int num)
	{
		// Shrinking destroys every clone and rebuilds from zero, while growing keeps the existing
		// sprites. Going from 5 to 3 leaves the template plus 2 new clones.
		if (num < mCollection.Count)
		{
			foreach (UISprite sp in mCollection)
			{
				if (sp != template) DestroyImmediate(sp.gameObject);
			}
			
			mCollection.Clear();
		}
		
		for (int i = mCollection.Count ; i < num ; ++i)
		{
			if (i == 0)
			{
				mCollection.Add(template);
			}
			else 
			{
				GameObject go = Object.Instantiate(template.gameObject) as GameObject;
				go.transform.SetParent(grid.transform, false);
				UISprite c = go.GetComponent<UISprite>();
				mCollection.Add(c);
			}
		}
		
		// Every Setup resets all defaults to normalColor, which drops earlier
		// AlternateDefaultColor changes.
		mDefaultColors = new Color[num];
		
		for (int i = 0 ; i < num ; ++i)
		{
			mCollection[i].color = normalColor;
			mDefaultColors[i] = normalColor;
		}
		
		grid.Reposition();
	}
	
	public void Set (int highlight)
	{
		for (int i = 0 ; i < mCollection.Count ; ++i)
		{
			// A highlight outside the range, such as -1, tweens every sprite to its default.
			Color col = (highlight == i) ? highlightColor : mDefaultColors[i];
			
			TweenColor.Begin(mCollection[i].gameObject, 0.2f, col);
		}
	}
	
	public void ResetDefaultColor ()
	{
		for (int i = 0 ; i < mDefaultColors.Length ; ++i)
		{
			mDefaultColors[i] = normalColor;
		}
	}
	
	public void AlternateDefaultColor (int index, Color col)
	{
		if (index >= 0 && index < mDefaultColors.Length)
		{
			mDefaultColors[index] = col;
		}
	}
}
