/*
 * Scene singleton that loads sound-effect clips by type into per-type lists on Awake and clears
 * the static instance on destroy. A clip is picked either at random or by a variation index into
 * the list. Types with no list, such as HitGround through HitKilled, return null from both
 * lookups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameSfx : MonoBehaviour
{
	public enum Type
	{
		Idle,
		Tread,
		Fire,
		SMG,
		Hit,
		HitGround,
		HitArmored,
		HitPierced,
		HitCritical,
		HitKilled,
		Reload,
		ChargeTD,
		Result
	}

	Dictionary<Type, List<AudioClip>> mClips = new Dictionary<Type, List<AudioClip>>();

	static GameSfx mInstance;

	void Awake()
	{
		mInstance = this;

		var fire = new List<AudioClip>();
		fire.Add(Resources.Load("Audio/SFX/Battle/fire_1") as AudioClip);
		fire.Add(Resources.Load("Audio/SFX/Battle/fire_2") as AudioClip);
		fire.Add(Resources.Load("Audio/SFX/Battle/fire_3") as AudioClip);
		// The fourth Fire entry is null, so variation 3 or a random pick that lands on it yields
		// no clip.
		fire.Add(null);
		mClips.Add(Type.Fire, fire);

		var smg = new List<AudioClip>();
		smg.Add(Resources.Load("Audio/SFX/smg") as AudioClip);
		smg.Add(Resources.Load("Audio/SFX/smg_loop") as AudioClip);
		mClips.Add(Type.SMG, smg);

		var idle = new List<AudioClip>();
		idle.Add(Resources.Load("Audio/SFX/vehicle_idle_2") as AudioClip);
		idle.Add(Resources.Load("Audio/SFX/vehicle_idle_1") as AudioClip);
		idle.Add(Resources.Load("Audio/SFX/vehicle_idle_0") as AudioClip);
		mClips.Add(Type.Idle, idle);

		var tread = new List<AudioClip>();
		tread.Add(Resources.Load("Audio/SFX/vehicle_treads_2") as AudioClip);
		tread.Add(Resources.Load("Audio/SFX/vehicle_treads_1") as AudioClip);
		tread.Add(Resources.Load("Audio/SFX/vehicle_treads_0") as AudioClip);
		mClips.Add(Type.Tread, tread);

		var hit = new List<AudioClip>();
		// Variations 0 and 1 of Hit map to null; only 2 and 3 have clips.
		hit.Add(null);
		hit.Add(null);
		hit.Add(Resources.Load("Audio/SFX/Battle/hit_2") as AudioClip);
		hit.Add(Resources.Load("Audio/SFX/Battle/hit_3") as AudioClip);
		mClips.Add(Type.Hit, hit);

		var reload = new List<AudioClip>();
		reload.Add(Resources.Load("Audio/SFX/weapon_reload") as AudioClip);
		mClips.Add(Type.Reload, reload);

		var charge_td = new List<AudioClip>();
		charge_td.Add(Resources.Load("Audio/SFX/Battle/charge_td_0") as AudioClip);
		charge_td.Add(Resources.Load("Audio/SFX/Battle/charge_td_1") as AudioClip);
		mClips.Add(Type.ChargeTD, charge_td);

		var result = new List<AudioClip>();
		// Variations 0 and 1 both give the defeat clip, and 2 gives victory.
		result.Add(Resources.Load("Audio/SFX/Battle/result_defeat") as AudioClip);
		result.Add(Resources.Load("Audio/SFX/Battle/result_defeat") as AudioClip);
		result.Add(Resources.Load("Audio/SFX/Battle/result_victory") as AudioClip);
		mClips.Add (Type.Result, result);
	}

	void OnDestroy()
	{
		mInstance = null;
	}

	AudioClip RandomClipOfType(Type type)
	{
		List<AudioClip> clips = null;
		mClips.TryGetValue(type, out clips);
		if (clips != null && clips.Count > 0)
		{
			// Picks uniformly over the list, null entries included, so a list with a null entry
			// can return null even when it has clips.
			return clips[UnityEngine.Random.Range(0, clips.Count)];
		}
		return null;
	}

	AudioClip GetClip(Type type, short variation)
	{
		List<AudioClip> clips = null;
		mClips.TryGetValue(type, out clips);
		if (clips != null && clips.Count > 0)
		{
			// An out-of-range or negative variation falls back to the first clip; Reload with
			// variation 2 returns weapon_reload.
			if (clips.Count > variation && 0 <= variation)
				return clips[variation];
			return clips[0];
		}
		return null;
	}
}
