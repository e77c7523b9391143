/*
 * Shows floating damage numbers from a pool of instances shared by the class. DisplayDamage is the
 * static entry point: it grabs an inactive pooled item or clones the template, places it, and
 * shows the damage as a negative value. Update ages each active item, moves it upward, and fades
 * it over its last fadingKickin seconds. Once its life drops below zero the item is deactivated,
 * which frees it for the next Grab.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloatDisplay : MonoBehaviour
{
	class Item
	{
		public TexturedNumber mNumber;
		public UIWidget mWidget;
		public UILabel mCritical;
		public float mLife;

		public Item(TexturedNumber number, UIWidget widget)
		{
			mNumber = number;
			mWidget = widget;

			UnityEngine.Transform mark = widget.transform.FindChild("Critical");
			if (mark)
			{
				mCritical = mark.GetComponent<UILabel>();
			}
		}
	}

	/// <summary>
	/// An item whose number object is inactive is free for reuse; the pool is cleared when the
	/// display is destroyed.
	/// </summary>
	private static List<Item> mPool = new List<Item>();

	private static FloatDisplay mInstance;

	public GameObject template;
	public float duration;
	public float fadingKickin;
	public Vector3 offset;
	public Vector3 firstPersonPos;
	public float elevatingSpeed;

	/// <summary>
	/// Flips sign on each SetPosition call, so consecutive numbers alternate one unit below and
	/// above the offset; with offset.y 2 they land at 1, 3, 1, and so on.
	/// </summary>
	float mElevation = -1f;

	void Start()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		mInstance = null;
		mPool.Clear();
	}

	void Update()
	{
		foreach (Item item in mPool)
		{
			if (item.mNumber.gameObject.activeSelf)
			{
				item.mLife -= UnityEngine.Time.deltaTime;

				if (item.mLife < 0f)
				{
					// Still moved and faded this frame after being deactivated.
					item.mNumber.gameObject.SetActive(false);
				}

				Vector3 vec = item.mNumber.transform.localPosition;
				vec.y += (elevatingSpeed * UnityEngine.Time.deltaTime);

				item.mNumber.transform.localPosition = vec;

				if (item.mLife < fadingKickin)
				{
					// Example: fadingKickin 0.5 and 0.25 s of life left give alpha 0.5.
					item.mWidget.alpha = item.mLife / fadingKickin;
				}
			}
		}
	}

	Item Grab()
	{
		Item target = null;

		foreach (Item item in mPool)
		{
			if (!item.mNumber.gameObject.activeSelf)
			{
				target = item;
				// Activated at once so another Grab in the same frame cannot take the same item.
				item.mNumber.gameObject.SetActive(true);
				break;
			}
		}

		if (target == null)
		{
			GameObject go = (GameObject)Instantiate(template);
			GameUtility.Parent(go.transform, transform);
			target = new Item(go.GetComponent<TexturedNumber>(), go.GetComponent<UIWidget>());

			mPool.Add(target);
		}

		target.mWidget.alpha = 1.0f;
		target.mLife = duration;

		return target;
	}

	void SetPosition(Item item, Vector3 positionWS)
	{
		Vector3 offsetCurrent = offset;
		offsetCurrent.y += mElevation;

		item.mNumber.transform.localPosition = GameUtility.WorldToScreenPosition(positionWS + offsetCurrent, 3f, 0f);

		mElevation = -mElevation;
	}

	void SetPositionFirstPerson(Item item)
	{
		item.mNumber.transform.localPosition = firstPersonPos;
	}

	public static void DisplayDamage(Player player, DataStructure.ShellDamage damage)
	{
		// Zero damage shows nothing, and so does any call made before Start has set the instance.
		if (mInstance != null && damage.mDamage > 0)
		{
			Vector3 pos = player.transform.localPosition;
			FloatDisplay.Item item = mInstance.Grab();
			// In first person, numbers for hits the local player takes or deals are pinned to a
			// fixed screen spot instead of following the target.
			if (CameraController.firstPerson && (player == Player.controlled || damage.mDealerId == Player.controlled.playerID))
			{
				mInstance.SetPositionFirstPerson(item);
			}
			else
			{
				mInstance.SetPosition(item, pos);
			}
			
			item.mNumber.Set(-damage.mDamage, false, true);
			if (item.mCritical)
			{
				// The critical mark is enabled only for HullRear hits and hidden for all others,
				// so a reused item never keeps a stale mark.
				item.mCritical.enabled = (damage.mHitPart == VehiclePart.HullRear);
			}
		}
	}
}
