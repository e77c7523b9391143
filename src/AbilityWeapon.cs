/*
 * Base for weapon abilities: virtual flags and names whose defaults keep the normal trail, firing
 * animation, gun burst, hit blast and audio. Subclasses override only the ones they change.
 * OnPlayHitAudio is an empty hook that a subclass may use to track playback.
 */
using UnityEngine;

public abstract class AbilityWeapon : AbilityBase
{
	public virtual bool hideDefaultTrail
	{
		get
		{
			return false;
		}
	}

	public virtual bool noFiringAnimation
	{
		get
		{
			return false;
		}
	}

	public virtual bool noGunBurst
	{
		get
		{
			return false;
		}
	}

	public virtual bool noHitBlast
	{
		get
		{
			return false;
		}
	}

	public virtual string trailEffect
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual string hitBlastEffect
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual bool overrideAudio
	{
		get
		{
			return false;
		}
	}

	public virtual bool canPlayHitAudio
	{
		get
		{
			return true;
		}
	}

	public virtual string hitAudioClip
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual string fireAudioClip
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual void OnPlayHitAudio()
	{
	}
}
