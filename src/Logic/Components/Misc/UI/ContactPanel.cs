/*
 * Contact list screen, loaded as the additive "Contacts" scene by Show and unloaded when it is
 * destroyed. The static mTab selects which list is shown: friends, the requested or requesting
 * lists, or suggestions and name-search results. BuildList compares the wanted contact IDs with
 * the ContactItem rows in mList and queues ListTransition, which animates removed rows out and new
 * rows in. Contact events then trigger full or incremental rebuilds.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ContactPanel : UISystem 
{
	public enum Tab
	{
		Friends,
		Requests,
		Add,
		History,
	}
	/// <summary>
	/// Static, so the tab passed to Show, or the last tab viewed, is the one selected when the
	/// scene next starts.
	/// </summary>
	private static Tab mTab = Tab.Friends;

	public UITab tabPanel;
	public GameObject itemTemplate;
	public UIScrollView itemScroll;
	public UIGrid itemGrid;
	public UILabel subtitle;
	public UIHider queryHider;
	public UIInput queryInput;
	public UILabel queryLabel;

	/// <summary>
	/// Contact ID from a successful name search. While it is above zero and not yet among the
	/// requesting contacts, the Add tab shows it in place of the suggestions.
	/// </summary>
	private int mQueried = 0;

	private List<ContactItem> mList = new List<ContactItem>();
	private List<int> mPickedSuggestions = new List<int>();
	/// <summary>
	/// Set when suggestions should be drawn again, and cleared by RefreshSuggestions once it has
	/// drawn them.
	/// </summary>
	private bool mRepickSuggestions = true;

	private void Start()
	{
		queryHider.gameObject.SetActive(false);

		queryInput.defaultText = Localization2.Get("contact_request_input");

		// Grid order comes from Comparer, which only reorders rows in the Friends tab.
		itemGrid.onCustomSort = new System.Comparison<Transform>(Comparer);

		tabPanel.SetTab((int)mTab);
		this.OnChangeTab((int)mTab);

		Setup();
		Refresh();

		TransitionIn();

		Events.Subscribe(EventEnum.ContactUpdate, this.OnContactUpdate);
		Events.Subscribe<int>(EventEnum.ContactUpdateIndividual, this.OnContactUpdateIndividual);
		Events.Subscribe<ErrorCode, int>(EventEnum.ContactQuery, this.OnContactQuery);
		Events.Subscribe(EventEnum.ContactSuggestion, this.OnContactSuggestion);
	}

	private void OnDestroy()
	{
		SceneManager.UnloadSceneAsync("Contacts");
	}

	public void OnChangeTab(int index)
	{
		// Switching tabs drops any search result and forces a fresh suggestion draw. Suggestions
		// are requested from the server only when none are cached.
		mTab = (Tab)index;
		mQueried = 0;
		if(mTab == Tab.Add && LocalContacts.numSuggestions == 0)
		{
			ServerUtils.ContactSuggestion();
		}

		mRepickSuggestions = true;
		// A full rebuild destroys every existing row, because each row's option buttons were set
		// up for the previous tab.
		BuildList(false);

		queryInput.value = string.Empty;
		
		if(mTab == Tab.Add)
		{
			queryHider.gameObject.SetActive(true);
			queryHider.Hide(true);
			queryHider.Show();
		}
		else
		{
			queryHider.Hide(false);
		}

		switch(mTab)
		{
		case Tab.Friends:
			subtitle.text = Localization2.Get("contact_num") + ": " + LocalContacts.numFriends + "/" + Defines.MaxNumContacts;
			break;
		case Tab.Requests:
			subtitle.text = Localization2.Get("contact_request_num") + ": " + LocalContacts.numRequested;
			break;
		case Tab.Add:
			subtitle.text = Localization2.Get("contact_suggestion");
			break;
		case Tab.History:
			subtitle.text = Localization2.Get("contact_requesting") + ": " + LocalContacts.numRequesting;
			break;
		}
	}

	public void OnButtonBack()
	{
		Remove();
	}

	public void OnButtonQuery()
	{
		// Local checks run before any server call. Empty input is ignored, and the name noname is
		// reported as not existing. Then an existing friend, a requested or requesting entry, the
		// player's own name, or either limit each show a popup and stop.
		var name = queryInput.value;
		if(string.IsNullOrEmpty(name))
			return;
		if(name == "noname")
		{
			Popup.Show(Localization2.Get("contact_query_not_exist"));
			return;
		}
		var contact = LocalContacts.GetByName(name);
		if(contact != null)
		{
			Popup.Show(Localization2.Get("contact_query_exist_0"));
			return;
		}
		var request = LocalContacts.GetRequestedByName(name);
		if(request != null)
		{
			Popup.Show(Localization2.Get("contact_query_exist_1"));
			return;
		}
		var request2 = LocalContacts.GetRequestingByName(name);
		if(request2 != null)
		{
			Popup.Show(Localization2.Get("contact_query_exist_2"));
			return;
		}
		if (name == LocalAccount.Data.mName)
		{
			Popup.Show(Localization2.Get("contact_query_exist_3"));
			return;
		}
		if (LocalContacts.numFriends >= Defines.MaxNumContacts)
		{
			Popup.Show(string.Format(Localization2.Get("contact_num_too_much"), Defines.MaxNumContacts));
			return;
		}
		if (LocalContacts.numRequesting >= Defines.MaxNumRequestContacts)
		{
			Popup.Show(string.Format(Localization2.Get("contact_request_too_much"), Defines.MaxNumRequestContacts));
			return;
		}
		// The answer arrives through the ContactQuery event, which OnContactQuery handles.
		ServerUtils.ContactRequestByName(queryInput.value);
	}

	private void OnContactUpdate()
	{
		// Incremental rebuild: existing rows are kept and only the difference is animated.
		BuildList(true);
	}

	private void OnContactUpdateIndividual(int contactID)
	{
		foreach(var iter in mList)
		{
			if(iter.contactID == contactID)
			{
				iter.Refresh();
			}
		}
	}

	private void OnContactQuery(ErrorCode errCode, int contactID)
	{
		if(errCode == ErrorCode.ContactNameNotExist)
		{
			Popup.Show(Localization2.Get("contact_query_not_exist"));
		}
		else if(errCode == ErrorCode.Success)
		{
			// Error codes other than these two are ignored. A found ID replaces the suggestions
			// only while the Add tab is showing.
			mQueried = contactID;
			if(mTab == Tab.Add)
			{
				BuildList(true);
			}
		}
	}

	private void OnContactSuggestion()
	{
		mRepickSuggestions = true;
		// The redraw flag is set on every call, but the list is rebuilt now only when the Add tab
		// is showing suggestions rather than a search result.
		if(mTab == Tab.Add && mQueried == 0 && LocalContacts.numSuggestions > 0)
		{
			BuildList(false);
		}
	}

	private void Setup()
	{
	}

	private void Refresh()
	{
	}

	private void BuildList(bool updating)
	{
		// Wanted IDs for the current tab. The friends and request lists are copied, while the Add
		// tab uses either the searched ID alone or mPickedSuggestions itself.
		var inserting = new List<int>();
		switch(mTab)
		{
		case Tab.Friends:
			inserting = new List<int>(LocalContacts.list);
			break;
		case Tab.Requests:
			inserting = new List<int>(LocalContacts.requested);
			break;
		case Tab.History:
			inserting = new List<int>(LocalContacts.requesting);
			break;
		case Tab.Add:
			// A searched contact that is already among the requesting contacts falls back to the
			// suggestions.
			if(mQueried > 0 && LocalContacts.GetRequesting(mQueried) == null)
			{
				inserting.Add(mQueried);
			}
			else
			{
				RefreshSuggestions();
				inserting = mPickedSuggestions;
			}
			break;
		}

		Coroutines.Clear(gameObject, false);

		var removing = new List<ContactItem>();
		if(!updating)
		{
			foreach(var iter in mList)
			{
				DestroyImmediate(iter.gameObject);
			}
			mList.Clear();
		}
		else
		{
			// Example: with rows for IDs 1, 2 and 3 and wanted IDs 2, 3 and 4, row 1 is marked for
			// removal here and only 4 is left to insert below.
			foreach(var iter in mList)
			{
				bool found = false;
				foreach(var insertion in inserting)
				{
					if(insertion == iter.contactID)
					{
						found = true;
					}
				}
				if(!found)
				{
					removing.Add(iter);
				}
			}
		}

		var newInserting = new List<int>();
		foreach(var insertion in inserting)
		{
			bool found = false;
			foreach(var iter in mList)
			{
				if(iter.contactID == insertion)
				{
					found = true;
				}
			}
			if(!updating || !found)
			{
				newInserting.Add(insertion);
			}
		}

		Coroutines.Append(gameObject, this.ListTransition(removing, newInserting), "Transition", 0);
	}

	private void RefreshSuggestions()
	{
		// A new draw picks up to 5 distinct random suggestions that have no requested or
		// requesting entry. Otherwise the earlier picks are kept, and only those that have since
		// gained such an entry are dropped.
		if(mRepickSuggestions)
		{
			mRepickSuggestions = false;
			mPickedSuggestions.Clear();
			var suggestions = LocalContacts.suggestions;
			var picking = new List<int>();
			foreach(var iter in suggestions)
			{
				if(LocalContacts.GetRequested(iter) != null)
					continue;
				if (LocalContacts.GetRequesting(iter) != null)
					continue;
				picking.Add(iter);
			}

			while(mPickedSuggestions.Count < 5 && picking.Count > 0)
			{
				var one = picking[UnityEngine.Random.Range(0, picking.Count)];
				picking.Remove(one);
				mPickedSuggestions.Add(one);
			}
		}
		else
		{
			var sentRequestdelete = new List<int>();
			foreach(var iter in mPickedSuggestions)
			{
				if(LocalContacts.GetRequested(iter) != null)
					sentRequestdelete.Add(iter);
				if (LocalContacts.GetRequesting(iter) != null)
					sentRequestdelete.Add(iter);
			}
			foreach(var iter in sentRequestdelete)
			{
				mPickedSuggestions.Remove(iter);
			}
		}
	}

	private IEnumerable ListTransition(List<ContactItem> removing, List<int> inserting)
	{
		// Removed rows fade out and spring 500 units left. They are destroyed only after the 0.2
		// second wait, and then the grid closes the gaps smoothly.
		if(removing.Count > 0)
		{
			foreach(var iter in removing)
			{
				TweenAlpha.Begin(iter.gameObject, 0.1f, 0);
				var pos = iter.transform.localPosition;
				pos.x -= 500;
				SpringPosition.Begin(iter.gameObject, pos, 20f);
			}
			yield return CoroutineUtils.Wait(0.2f);
			foreach(var iter in removing)
			{
				mList.Remove(iter);
				DestroyImmediate(iter.gameObject);
			}
			itemGrid.animateSmoothly = true;
			itemGrid.Reposition();
		}

		if(inserting.Count > 0)
		{
			foreach(var iter in inserting)
			{
				var gobj = GameObject.Instantiate(itemTemplate) as GameObject;
				gobj.transform.SetParent(itemGrid.transform, false);
				var item = gobj.GetComponent<ContactItem>();
				item.Setup(iter, mTab);
				item.Refresh();
				mList.Add(item);

				// New rows start invisible and the grid places them instantly, so the animations
				// below start from their final slots.
				gobj.GetComponent<UIWidget>().alpha = 0;
			}
			itemGrid.animateSmoothly = false;
			itemGrid.Reposition();
			itemScroll.ResetPosition();

			int count = 0;

			// Rows are visited in grid order. The first nine new ones (count 0 to 8) start 200
			// units right, spring back to x 0 and fade in, staggered by 0.01 seconds; any later
			// new rows only fade. Each row fades to its own alpha, so offline contacts end at 0.5.
			var items = itemGrid.GetChildList();
			foreach(var titem in items)
			{
				var item = titem.GetComponent<ContactItem>();
				if(inserting.Contains(item.contactID))
				{
					if(count > 8)
					{
						TweenAlpha.Begin(item.gameObject, 0.1f, item.alpha);
					}
					else
					{
						++count;
						var pos = item.transform.localPosition;
						pos.x = 200;
						item.transform.localPosition = pos;
						pos.x = 0;
						SpringPosition.Begin(item.gameObject, pos, 20f);
						TweenAlpha.Begin(item.gameObject, 0.1f, item.alpha);
						yield return CoroutineUtils.Wait(0.01f);
					}
				}
			}
		}
	}

	protected override void TransitionIn()
	{
		UIHider.Hide(UIHider.Layer.BottomBar, true);
		Bokeh.SetIn();
		UIHider.HideImmediately(UIHider.Layer.SecondaryTopBar, false);
		UIHider.HideImmediately(UIHider.Layer.SecondaryBottomBar, false);
		UIHider.Show(UIHider.Layer.SecondaryTopBar, false);
		UIHider.Show(UIHider.Layer.SecondaryBottomBar, false);
	}

	protected override void TransitionOut()
	{
		Coroutines.Clear(gameObject, false);
		// Animates every row out by passing an empty insert list. The 0.3 second Destroy delay
		// leaves time for the transition's 0.2 second wait.
		Coroutines.Append(gameObject, this.ListTransition(new List<ContactItem>(mList), new List<int>()), "Transition", 0);

		UIHider.Hide(UIHider.Layer.SecondaryTopBar, false);
		UIHider.Hide(UIHider.Layer.SecondaryBottomBar, false);
		UIHider.Show(UIHider.Layer.BottomBar, true);
		Bokeh.Lift();

		Destroy(gameObject, 0.3f);
	}

	public int Comparer(Transform lhs, Transform rhs)
	{
		// Only friends are ordered. Offline contacts go after everyone else, and between two
		// different online statuses Lobby comes first. Rows without a local contact, and rows in
		// all other tabs, compare equal.
		if(mTab == Tab.Friends)
		{
			var litem = lhs.GetComponent<ContactItem>();
			var ritem = rhs.GetComponent<ContactItem>();
			var lcontact = LocalContacts.Get(litem.contactID);
			var rcontact = LocalContacts.Get(ritem.contactID);
			if(lcontact != null && rcontact != null)
			{
				if(lcontact.mStatus != rcontact.mStatus)
				{
					if(lcontact.mStatus == UserStatus.Offline && rcontact.mStatus != UserStatus.Offline)
					{
						return 1;
					}
					else if(lcontact.mStatus != UserStatus.Offline && rcontact.mStatus == UserStatus.Offline)
					{
						return -1;
					}
					else
					{
						if(lcontact.mStatus == UserStatus.Lobby && rcontact.mStatus != UserStatus.Lobby)
						{
							return -1;
						}
						else if(lcontact.mStatus != UserStatus.Lobby && rcontact.mStatus == UserStatus.Lobby)
						{
							return 1;
						}
						return 0;
					}
				}
			}
		}
		return 0;
	}

	public static void Show(Tab tab = Tab.Friends)
	{
		mTab = tab;
		// The additive load keeps the current scene, and the panel's Start reads mTab to pick the
		// opening tab.
		SceneManager.LoadScene("Contacts", LoadSceneMode.Additive);
	}
}
