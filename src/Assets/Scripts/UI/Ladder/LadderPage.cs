/*
 * Keeps a static registry of ladder pages and switches between them by exact runtime type, hiding
 * the previous page's object. The active page and the one before it are tracked, and the default
 * return steps back one page or closes the ladder panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LadderPage : MonoBehaviour 
{
	protected virtual string PageString 
	{ get { return string.Empty; } }

	static List<LadderPage> mPages = new List<LadderPage>();
	static LadderPage mActivePage;
	public static LadderPage ActivePage{ get { return mActivePage; } }
	static LadderPage mLastPage;
	public static LadderPage LastPage{ get { return mLastPage; } }

	public static void Clear()
	{
		mPages.Clear ();
	}

	public static void AddPages(ICollection<LadderPage> pages)
	{
		// Inserting at the front means pages added later are found first by Show_Internal.
		mPages.InsertRange (0, pages);
	}

	protected static void SetActivePage(LadderPage page)
	{
		if (ActivePage != page) {
			mLastPage = mActivePage;
			mActivePage = page;
		}
	}

	public static void Show_Internal(System.Type _type)
	{
		var page = mPages.Find (x => x.GetType () == _type);

		if (null != page) {
			if (page.Equals (ActivePage)) {
				page.OnActive ();
				return;
			}

			// Active and last pages are set before toggling objects, so the OnDisable and OnEnable
			// calls this triggers see the new page already active and leave the pair unchanged.
			SetActivePage (page);

			if(null != LastPage)
				LastPage.gameObject.SetActive (false);

			ActivePage.gameObject.SetActive (true);

			page.OnActive ();

			if(null != LastPage)
				LastPage.OnDeactive ();
		}
	}

	protected virtual void Start () 
	{
		SetActivePage (this);

		Debug.Log (this.GetType ().ToString () + ".Start();");
	}

	protected virtual void OnEnable ()
	{
		SetActivePage (this);
	}

	protected virtual void OnDisable ()
	{
		if (ActivePage == this)
			SetActivePage (null);
	}

	protected virtual void OnDestroy ()
	{
		mPages.Remove (this);
	}

	public void Show ()
	{
		Show_Internal (this.GetType ());
	}

	protected virtual void OnActive () {}
	protected virtual void OnDeactive () {}
	public virtual void OnButtonReturn ()
	{
		if (null != LastPage)
			LastPage.Show();
		else
			LadderPanel.Instance.Return ();
	}
}
