/*
 * Draws a shell's flight trail as a root GameObject that chases a host transform. An Attach
 * overload builds the trail object, parents an effect under it and calls Begin. Update moves the
 * trail toward the host at up to 512 units per second, aiming along the motion. Detach calls End,
 * which drops the host, hides the mesh renderers and starts a linger countdown; when it runs out
 * the object destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShellTrail : MonoBehaviour
{
	private const float maxSpeed = 512f;

	public float lingerDuration = 0.5f;

	private Transform mHost;

	private Transform mPose;

	private Vector3 mTargetPosition;

	private Vector3 mCurrentPosition;

	private float mLingerTimer;

	private float mTraveled;

	private GameObject mEffect;

	private void Start()
	{
	}

	private void Update()
	{
		if ((bool)mHost)
		{
			mTargetPosition = mHost.position;
		}
		else
		{
			mLingerTimer -= Time.deltaTime;
			if (mLingerTimer < 0f)
			{
				Object.Destroy(base.gameObject);
			}
		}
		Vector3 delta = mTargetPosition - mCurrentPosition;
		float distance = delta.magnitude;
		// Skipping near-zero distances avoids dividing by zero once the trail has caught up.
		if (!Mathf.Approximately(distance, 0f))
		{
			delta /= distance;
			// MoveTowards gives the smaller of the remaining distance and this frame's allowance:
			// at 0.02 s per frame, that is at most 10.24 units.
			mCurrentPosition += Mathf.MoveTowards(0f, distance, Time.deltaTime * maxSpeed) * delta;
			if (mEffect != null && !mEffect.activeSelf)
			{
				// The effect stays hidden until more than 2 units have been counted. Each frame
				// adds the full allowance, not the actual move.
				mTraveled += Time.deltaTime * maxSpeed;
				if (mTraveled > 2f)
				{
					mEffect.SetActive(true);
				}
			}
			mPose.localPosition = mCurrentPosition;
			mPose.localRotation = Quaternion.FromToRotation(Vector3.forward, delta);
		}
	}

	private void Begin(Transform host, Vector3 direction, GameObject effect)
	{
		mHost = host;
		mPose = base.transform;
		// The trail starts 10 units from the host along the given direction.
		mCurrentPosition = (mPose.position = host.position + direction * 10f);
		mPose.rotation = Quaternion.FromToRotation(Vector3.forward, direction);
		mPose.localRotation = Quaternion.FromToRotation(Vector3.forward, direction);
		mTraveled = 0f;
		mEffect = effect;
	}

	private void End()
	{
		mHost = null;
		mLingerTimer = lingerDuration;
		List<MeshRenderer> list = new List<MeshRenderer>();
		GameUtility.CollectComponents(base.transform, list);
		foreach (MeshRenderer item in list)
		{
			item.enabled = false;
		}
	}

	public static ShellTrail Attach(GameObject template, Transform pose, Vector3 direction)
	{
		GameObject gameObject = new GameObject("_ShellTrail", typeof(ShellTrail));
		ShellTrail component = gameObject.GetComponent<ShellTrail>();
		Transform transform = Object.Instantiate<GameObject>(template).transform;
		if (transform != null)
		{
			transform.SetParent(gameObject.transform, false);
			transform.gameObject.SetActive(false);
		}
		component.Begin(pose, direction, transform.gameObject);
		return component;
	}

	public static ShellTrail AttachExisted(GameObject effect, Transform pose, Vector3 direction)
	{
		GameObject gameObject = new GameObject("_ShellTrail", typeof(ShellTrail));
		ShellTrail component = gameObject.GetComponent<ShellTrail>();
		effect.transform.SetParent(gameObject.transform, false);
		component.Begin(pose, direction, effect);
		return component;
	}

	public static ShellTrail Attach(AbilityWeapon weaponAbility, short trailClass, WeaponType type, Transform pose, Vector3 direction, short abilityEnum, short tankKind)
	{
		string trailName = "shell_trail_0";
		// Ability shells take precedence: SlowShot and the three fire abilities map to fixed
		// trails, and any other ability keeps shell_trail_0.
		if (abilityEnum != 0)
		{
			AbilityEnum ability = (AbilityEnum)abilityEnum;
			switch (ability)
			{
			case AbilityEnum.SlowShot:
				trailName = "shell_trail_2";
				break;
			case AbilityEnum.Firebomb:
			case AbilityEnum.Incinerate:
			case AbilityEnum.BurnDown:
				trailName = "shell_trail_1";
				break;
			}
		}
		else
		{
			string customTrail = string.Empty;
			// Without a weaponAbility, the name comes from SpecialShellTrail by tank kind.
			customTrail = ((!(weaponAbility != null)) ? SpecialShellTrail(tankKind) : weaponAbility.trailEffect);
			// A custom trail name beats trailClass. Values 0 to 3 pick fixed trails; any other
			// value keeps shell_trail_0.
			if (!string.IsNullOrEmpty(customTrail))
			{
				trailName = customTrail;
			}
			else if (trailClass == 0)
			{
				trailName = "shell_trail_0";
			}
			else if (trailClass == 1)
			{
				trailName = "shell_trail_4";
			}
			else if (trailClass == 2)
			{
				trailName = "shell_trail_7";
			}
			else if (trailClass == 3)
			{
				trailName = "shell_trail_6";
			}
		}
		return Attach(ABM.Load<GameObject>("effects", trailName), pose, direction);
	}

	public static void Detach(ShellTrail trail)
	{
		trail.End();
	}

	/// <summary>
	/// Returns a trail name for three tank kinds and an empty string otherwise, which makes the
	/// caller fall back on trailClass.
	/// </summary>
	public static string SpecialShellTrail(short tankKind)
	{
		switch (tankKind)
		{
		case 14:
			return "ability_sure_hit";
		case 18:
			return "weapon_trail_type_59_g";
		case 17:
			return "ability_weapon_piercing";
		default:
			return string.Empty;
		}
	}
}
