/*
 * Shows popup items that announce abilities, each on its own countdown. They come from a pool that
 * only grows. Start sets a static instance that DisplayAbility and HideAbility use directly, so
 * one live component must exist before either is called. Update counts down each active item's
 * life, fades and lifts it during the last fadingKickin seconds, and deactivates it once the life
 * is below zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityDisplay : MonoBehaviour
{
	static AbilityDisplay mInstance;

	/// <summary>
	/// Items leave this list only in OnDestroy; inactive ones are handed out again by Grab.
	/// </summary>
	List<AbilityDisplayItem> mPool = new List<AbilityDisplayItem>();

	public GameObject template;
	public float duration;
	public float fadingKickin;
	public float elevatingSpeed;
	public float postion;
	public float offset;

	void Start()
	{
		mInstance = this;

		Events.Subscribe<Player> (EventEnum.Death, OnDeath);
	}

	void OnDestroy () 
	{
		mInstance = null;
		mPool.Clear();
	}

	void Update()
	{
		foreach(AbilityDisplayItem item in mPool)
		{
			if(!item.gameObject.activeSelf) continue;

			item.mLife -= Time.deltaTime;
			if(item.mLife < 0f)
			{
				item.gameObject.SetActive(false);
			}

			if(item.mLife < fadingKickin)
			{
				// Alpha falls linearly to 0 over the fade window; e.g. fadingKickin 0.5 with 0.25
				// s left gives 0.5.
				item.mWidget.alpha = item.mLife / fadingKickin;

				Vector3 p = item.transform.localPosition;
				p.y += elevatingSpeed * Time.deltaTime;
				item.transform.localPosition = p;
			}
		}
	}

	void OnDeath(Player player)
	{
		if(player.isLocalPlayer)
		{
			foreach(AbilityDisplayItem item in mPool)
			{
				// Zero life makes each active item expire on the next Update.
				item.mLife = 0f;
			}
		}
	}

	AbilityDisplayItem Grab(float life)
	{
		int count = 0;		
		foreach(AbilityDisplayItem item in mPool)
		{
			if(item.gameObject.activeSelf) ++count;
		}

		AbilityDisplayItem target = null;
		foreach(AbilityDisplayItem item in mPool)
		{
			if(!item.gameObject.activeSelf)
			{
				target = item;
				item.gameObject.SetActive(true);
				break;
			}
		}
		if(target == null)
		{
			GameObject g = Instantiate(template) as GameObject;		
			GameUtility.Parent(g.transform, transform);
			target = g.GetComponent<AbilityDisplayItem>();
			mPool.Add(target);
		}

		// Stacks by the number of items active before this grab; e.g. postion 100, offset 40 and
		// two active items give y 180.
		target.transform.localPosition = new Vector3(0f, postion + count * offset, 0f);
		target.mWidget.alpha = 1f;
		target.transform.localScale = Vector3.one * 0.5f; 
		OscillateScale.Begin(target.gameObject, Vector3.one, Vector3.one * 100f);

		// A zero or negative life falls back to the inspector duration.
		if(life <= 0f)
		{
			target.mLife = duration;
		}
		else
		{
			target.mLife = life;
		}

		return target;
	}

	void Hide(short kind)
	{		
		foreach(AbilityDisplayItem item in mPool)
		{
			if(item.kind == kind)
			{
				// Setting life to fadingKickin starts the fade at once instead of removing the
				// item.
				item.mLife = fadingKickin;
			}
		}
	}

	static public void DisplayAbility(AbilityBase ability, float life = 0f)
	{
		AbilityDisplayItem grab = mInstance.Grab(life);
		grab.SetData(ability);
	}

	static public void HideAbility(short abilityKind)
	{
		mInstance.Hide(abilityKind);
	}
}
