/*
 * Shows the controlled player's skills as icons in a grid, one per skill kind. Refresh, triggered
 * by OnSkillUpdate for the local player, adds an icon for each new kind and replays the pop-in
 * when a hidden icon's skill becomes active. Other icons are tinted full or dimmed by activation.
 * The details panel starts hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class SkillHUD : MonoBehaviour
{
	public UIGrid grid;
	public GameObject itemTemplate;

	public GameObject detailPanel;
	public GameObject detailWindow;
	public UIGrid detailGrid;
	public GameObject detailItemTemplate;

	static Color activeColor = new Color(1.0F, 1.0F, 1.0F, 1.0F);
	static Color inactiveColor = new Color(0.5F, 0.5F, 0.5F, 0.5F);
	Dictionary<short, UISprite> mItems = new Dictionary<short, UISprite>();

	void Start()
	{
		detailPanel.SetActive(false);
	}

	void OnSkillUpdate(Player player, AttributeModifier.Skill skill)
	{
		if(player.isLocalPlayer)
		{
			Refresh();
		}
	}

	public void OnButtonDetails()
	{
	}

	public void OnButtonHideDetails()
	{
		detailPanel.SetActive(false);
	}

	private void Refresh()
	{
		foreach(AttributeModifier.Skill skill in Player.controlled.modifier.skills)
		{
			short kind = skill.mData.mKind;

			UISprite item;
			if(mItems.TryGetValue(kind, out item))
			{
				if(skill.mActivated && !item.gameObject.activeSelf)
				{
					// Replay activation tweening.
					item.gameObject.SetActive(true);
					// Sprite stays hidden until SkillActivation, started through Coroutines, shows
					// it at the start of its animation.
					item.enabled = false;
					Coroutines.Append(gameObject, SkillActivation(item.gameObject, skill), "Activation");
				}
				else
				{
					item.color = (skill.mActivated) ? activeColor : inactiveColor;
				}
			}
			else
			{
				GameObject go = Instantiate(itemTemplate) as GameObject;
				go.transform.SetParent(grid.transform, false);
				UISprite sprite = go.GetComponent<UISprite>();
				sprite.spriteName = skill.mData.mImageId;
				mItems.Add(kind, sprite);

				sprite.enabled = false;
				sprite.color = (skill.mActivated) ? activeColor : inactiveColor;
				Coroutines.Append(gameObject, SkillActivation(go, skill), "Activation");
			}
		}
		// Re-laying the grid after adding icons places the new ones in line.
		grid.Reposition();
	}

	IEnumerable SkillActivation(GameObject skillItem, AttributeModifier.Skill skill)
	{
		skillItem.SetActive(true);
		skillItem.GetComponent<UISprite>().enabled = true;
		skillItem.transform.localScale = Vector3.one * 5;
		// Icon starts at five times its size and oscillates back toward normal scale.
		OscillateScale.Begin(skillItem, Vector3.one, Vector3.zero).strength = 1000F;
		yield return CoroutineUtils.Wait(0.1F);
	}
}
