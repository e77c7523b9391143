/*
 * Shows a short message when the local player kills or is killed. Messages stack upward under this
 * object and each is removed after about four seconds.
 */
using UnityEngine;
using System.Collections;

public class KillHeadsup : MonoBehaviour
{
	const int unitHeight = 56;

	public GameObject entryTemplate;

	void Start()
	{
		Events.Subscribe<Player, Player>(EventEnum.Kill, OnKill);
	}

	void OnKill(Player from, Player to)
	{
		if(!from.isLocalPlayer && !to.isLocalPlayer)
		{
			return;
		}

		// Computed before the new child is added, so with two messages still present (fading ones
		// included) the new one sits at y = 112.
		Vector3 position = new Vector3(0, transform.childCount * KillHeadsup.unitHeight, 0);

		GameObject entry = Object.Instantiate(entryTemplate) as GameObject;
		entry.transform.SetParent(transform, false);
		entry.transform.localPosition = position;
		UILabel label = entry.GetComponent<UILabel>();

		Player enemy = null;
		string text = string.Empty;
		if(from.isLocalPlayer)
		{
			text = Localization2.Get("kill_headsup_0");
			enemy = to;
		}
		// When both sides are the local player, this branch wins and enemy is the local player
		// too.
		if(to.isLocalPlayer)
		{
			text = Localization2.Get("kill_headsup_1");
			enemy = from;
		}
		if(!string.IsNullOrEmpty(text))
		{
			text = string.Format(text, enemy.playerName);
		}
		label.text = GameUtility.Italic(text);

		Coroutines.Append(gameObject, Fade(label), "Fade");
	}

	IEnumerable Fade(UILabel label)
	{
		yield return CoroutineUtils.Wait(3.5F);

		TweenAlpha.Begin(label.gameObject, 0.5F, 0);
		Object.Destroy(label.gameObject, 0.5F);
	}
}
