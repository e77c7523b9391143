/*
 * Shows a kill feed: each Kill event pushes the existing entries down one row, adds a new entry
 * that slides in from the right, and colours both names by team relative to the controlled player.
 * Each entry fades and is destroyed a few seconds later. Entries are children of root, so the
 * shift loop finds them through the hierarchy.
 */
using UnityEngine;
using System.Collections;

public class KillFeed : MonoBehaviour
{
	const int unitHeight = 80;

	public GameObject entryTemplate;
	public Transform root;

	public Color teammateColor;
	public Color opponentColor;

	void Start()
	{
		Events.Subscribe<Player, Player>(EventEnum.Kill, OnKill);
	}

	void OnKill(Player from, Player to)
	{
		foreach(Transform entryTransform in root)
		{
			Vector3 position = entryTransform.localPosition;

			OscillatePosition oscillatePosition = entryTransform.GetComponent<OscillatePosition>();
			bool oscillating = oscillatePosition != null && oscillatePosition.playing;
			// An entry still sliding in has its motion driven by OscillatePosition, so shifting
			// its target rather than its position keeps it from snapping back; e.g. a target of
			// (0,0) becomes (0,-80).
			if(oscillating)
			{
				position = oscillatePosition.GetTarget();
			}
			position.y -= KillFeed.unitHeight;
			if(oscillating)
			{
				oscillatePosition.SetTarget(position);
			}
			else
			{
				entryTransform.localPosition = position;
			}
		}

		GameObject entry = Object.Instantiate(entryTemplate) as GameObject;
		entry.transform.SetParent(root.transform, false);
		entry.transform.localPosition = new Vector3(800, 0, 0);
		OscillatePosition.Begin(entry, Vector3.zero, Vector3.zero);

		UILabel labelFrom = entry.transform.GetChild(0).GetComponent<UILabel>();
		UILabel labelTo = entry.transform.GetChild(1).GetComponent<UILabel>();
		labelFrom.text = from.playerName + "(" + VehicleUtils.NameOf(from.currentLoadout.mVehicleKind) + ")";
		labelTo.text = to.playerName + "(" + VehicleUtils.NameOf(to.currentLoadout.mVehicleKind) + ")";

		// Only the killer's team is checked, and the victim always gets the other colour.
		if(from.generalInfo.mTeam == Player.controlled.generalInfo.mTeam)
		{
			labelFrom.color = teammateColor;
			labelTo.color = opponentColor;
		}
		else
		{
			labelFrom.color = opponentColor;
			labelTo.color = teammateColor;
		}

		Coroutines.Append(entry, Fade(entry), "Fade");
	}

	IEnumerable Fade(GameObject entry)
	{
		yield return CoroutineUtils.Wait(5.5F);

		TweenAlpha.Begin(entry, 0.5F, 0);
		Object.Destroy(entry, 0.5F);
	}
}
