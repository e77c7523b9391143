/*
 * Base component for tank and equipable abilities, built from text definitions and driven each
 * frame. A static map turns a numeric ability kind into the subclass added to a GameObject.
 * LoadCharacter and TryLoadEquipable split each definition line into a key and comma-separated
 * fields and pass them to the virtual SerializeLine. SetTank, SetStaff and SetSkill attach table
 * data, and PreActivate binds a HUD control for the local player before calling Init. The
 * description helpers evaluate formulas at the current staff level, then briefly at the upgraded
 * level, and append the colored difference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public abstract class AbilityBase : MonoBehaviour
{
	/// <summary>
	/// The key of a definition line ends at its first space or tab; everything after that point is
	/// the field list.
	/// </summary>
	private static readonly char[] KeySeparators = new char[2]
	{
		' ',
		'\t'
	};

	/// <summary>
	/// Fields are split on commas with empty entries dropped, so "1,,2" yields two fields.
	/// </summary>
	private static readonly char[] Separators = new char[1]
	{
		','
	};

	private short mKind;
	private Player mPlayer;
	/// <summary>
	/// -1 means no HUD slot; PreActivate binds a control only after a "slot" line has set this to
	/// zero or more.
	/// </summary>
	private int mUISlot = -1;
	protected AbilityControl mUI;
	/// <summary>
	/// 0 selects the plain localization keys in GetName and the description getters; any other
	/// value appends "_{variant}" to the key.
	/// </summary>
	protected int mVariant;
	/// <summary>
	/// Set to true only by LoadCharacter; TryLoadEquipable leaves it false.
	/// </summary>
	protected bool mIsTankAbility;
	protected float mCooldownValue;
	private TankTable.Data mTankData;
	private StaffTable.Data mStaffData;

	private short mStaffLevel;

	private SkillTable.Data mSkillData;

	/// <summary>
	/// Stays 1 until SetSkill supplies a level.
	/// </summary>
	private short mSkillLevel = 1;

	public short kind => mKind;

	protected Player player => mPlayer;

	public int variant => mVariant;

	public bool isTankAbility => mIsTankAbility;

	public float cooldownValue => mCooldownValue;

	public TankTable.Data tankData => mTankData;

	public StaffTable.Data staffData => mStaffData;

	public short staffLevel => mStaffLevel;

	public SkillTable.Data skillData => mSkillData;

	public short skillLevel => mSkillLevel;

	public int UISlot => mUISlot;

	protected AbilityControl control => mUI;

	public virtual string hitEffect => string.Empty;

	/// <summary>
	/// Keyed by int while kinds are short; the short key widens implicitly on lookup.
	/// </summary>
	private static Dictionary<int, Type> mTypeMap;

	/// <summary>
	/// Runs the Clear chain, which by default only calls ClearEffects.
	/// </summary>
	public void Deactivate()
	{
		Clear();
	}

	/// <summary>
	/// Unity per-frame hook: Tick is driven from here only while an owning player exists, is alive
	/// and the server flow is in Playing.
	/// </summary>
	private void Update()
	{
		if ((bool)mPlayer && mPlayer.alive && GameFlow.serverState == GameFlow.ServerState.Playing)
		{
			Tick(RealTime.deltaTime);
		}
	}

	/// <summary>
	/// Init runs after any UI binding, whether or not a control was found, so for the local player
	/// with a slot it can use mUI.
	/// </summary>
	public void PreActivate()
	{
		if (player.isLocalPlayer && mUISlot >= 0)
		{
			AbilityControl abilityControl = AbilityControl.Get(mUISlot);
			// With no control in the slot the ability runs without UI and mUI is left unchanged.
			if (abilityControl != null)
			{
				mUI = abilityControl;
				abilityControl.Possess(this);
				abilityControl.SetActive(true);
				// A skill's localized name wins over the kind-based name from GetName; both are
				// shown in italics.
				if (skillData != null)
				{
					abilityControl.nameLabel.text = GameUtility.Italic(Localization2.Get(skillData.mNameId));
				}
				else
				{
					abilityControl.nameLabel.text = GameUtility.Italic(GetName());
				}
				SetupUI(abilityControl);
			}
		}
		Init();
	}

	public void SetTank(TankTable.Data tankData)
	{
		mTankData = tankData;
	}

	public void SetStaff(StaffTable.Data staffData, short staffLevel)
	{
		mStaffData = staffData;
		mStaffLevel = staffLevel;
	}

	public void SetSkill(SkillTable.Data skillData, short skikllLevel)
	{
		mSkillData = skillData;
		mSkillLevel = skikllLevel;
	}

	/// <summary>
	/// Called at the end of PreActivate.
	/// </summary>
	protected abstract void Init();

	protected virtual void SetupUI(AbilityControl ui)
	{
	}

	public virtual void Tick(float timeslice)
	{
	}

	protected virtual void Clear()
	{
		ClearEffects();
	}

	/// <summary>
	/// Returns a new instance owned by the caller, or null when the "effects" bundle has no such
	/// prefab.
	/// </summary>
	protected GameObject InstantiateEffect(string effectname)
	{
		GameObject gameObject = ABM.Load<GameObject>("effects", effectname);
		if ((bool)gameObject)
		{
			return UnityEngine.Object.Instantiate(gameObject);
		}
		return null;
	}

	protected virtual void ClearEffects()
	{
	}

	/// <summary>
	/// Only drops the possession flag; mUI still refers to the control.
	/// </summary>
	public virtual void ReleaseUI()
	{
		if (mUI != null)
		{
			mUI.possessed = false;
		}
	}

	/// <summary>
	/// The subclass reads its payload from br before the AbilityTrigger event fires, so listeners
	/// see the state after server-side handling.
	/// </summary>
	public void TriggerRPC(BinaryReader br)
	{
		TriggerOnServer(br);
		Events.Invoke(EventEnum.AbilityTrigger, player, kind);
	}

	protected virtual void TriggerOnServer(BinaryReader br)
	{
	}

	public virtual Shell ApplySpecialShellMovement()
	{
		return null;
	}

	/// <summary>
	/// Fires a main-gun shell from the cannon toward the aim point, at a speed passed through the
	/// ShellSpeed augment.
	/// </summary>
	protected void Dispatch(float speed)
	{
		Vector3 aimedCenter = AimingController.aimedCenter;
		Vector3 dir = aimedCenter - player.tank.cannonPosition;
		dir = dir.normalized;
		speed = player.modifier.ModifyAttribute(AugmentType.ShellSpeed, speed);
		Shell shell = Synchronizer.DispatchShell(-1, player, -1, this, player.tank.cannonPosition, dir, speed, WeaponType.MainGun);
		// DispatchShell can return null; then no target, range or SetShell call happens.
		if (shell != null)
		{
			shell.SetTarget(null, aimedCenter);
			// Grenade launcher shells keep their own range; other shells get the tank's range
			// after the Range augment.
			if (shell.weaponType != WeaponType.GrenadeLauncher)
			{
				shell.SetRange(player.modifier.ModifyAttribute(AugmentType.Range, tankData.mRange));
			}
			SetShell(shell);
		}
	}

	public virtual void SetShell(Shell shell)
	{
	}

	/// <summary>
	/// Packet layout: kind, then either the lock-on target's playerID alone, or a short 0 followed
	/// by x, y and z floats of the aim point.
	/// </summary>
	protected void SendShootMessage(bool hasLockon = false)
	{
		NetPacket netPacket = NetPacket.Create(UserMessage.AbilityTrigger, false);
		netPacket.Push(kind);
		if (Defines.TouchControl)
		{
			// A requested lock-on sends only the target ID, with no coordinates.
			if (hasLockon && AimingController.lockon != null)
			{
				netPacket.Push(AimingController.lockon.playerID);
			}
			else
			{
				netPacket.Push((short)0);
				Vector3 vector = AimingController.aimedCenter;
				// Without a requested lock-on, a completed one still moves the sent point to the
				// target's position; this happens only with touch controls.
				if (AimingController.lockon != null && AimingController.lockonComplete)
				{
					vector = AimingController.lockon.transform.position;
				}
				netPacket.Push(vector.x);
				netPacket.Push(vector.y);
				netPacket.Push(vector.z);
			}
		}
		else if (hasLockon && AimingController.lockon != null)
		{
			netPacket.Push(AimingController.lockon.playerID);
		}
		else
		{
			netPacket.Push((short)0);
			Vector3 vector2 = AimingController.aimedCenter;
			netPacket.Push(vector2.x);
			netPacket.Push(vector2.y);
			netPacket.Push(vector2.z);
		}
		Servers.Forward.Send(netPacket, false);
	}

	/// <summary>
	/// Keeps living, visible players on a team other than the controlled player's whose tank center
	/// projects inside the main camera viewport, 0 to 1 in x and y; a tank at (0.5, 1.2) is above
	/// the screen and left out.
	/// </summary>
	protected List<Player> ListOfFoesOnScreen()
	{
		List<Player> list = new List<Player>();
		foreach (Player value in Player.map.Values)
		{
			if (value.generalInfo.mTeam != Player.controlled.generalInfo.mTeam && value.alive && value.visibleByLocalPlayer)
			{
				Vector3 vector = Camera.main.WorldToViewportPoint(value.tank.centerPosition);
				if (vector.x >= 0f && vector.x <= 1f && vector.y >= 0f && vector.y <= 1f)
				{
					list.Add(value);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Kind 1005 with variant 0 reads "ability_name_1005"; with variant 2 it reads
	/// "ability_name_1005_2".
	/// </summary>
	public string GetName()
	{
		if (mVariant == 0)
		{
			return Localization2.Get($"ability_name_{kind}");
		}
		return Localization2.Get($"ability_name_{kind}_{mVariant}");
	}

	/// <summary>
	/// Uses the skill's description id instead of the kind-based key, but applies the same variable
	/// substitution.
	/// </summary>
	public string GetDesc(SkillTable.Data skillData, AbilityUpgrade upgrade)
	{
		return DescStringReplaceVariable(Localization2.Get(skillData.mDescId), upgrade);
	}

	public string GetDesc(AbilityUpgrade upgrade)
	{
		if (mVariant == 0)
		{
			return DescStringReplaceVariable(Localization2.Get($"ability_desc_{kind}"), upgrade);
		}
		return DescStringReplaceVariable(Localization2.Get($"ability_desc_{kind}_{mVariant}"), upgrade);
	}

	/// <summary>
	/// Returns the localized lite text as is, with no variable substitution.
	/// </summary>
	public string GetDescLite(AbilityUpgrade upgrade = null)
	{
		if (mVariant == 0)
		{
			return Localization2.Get($"ability_desc_lite_{kind}");
		}
		return Localization2.Get($"ability_desc_lite_{kind}_{mVariant}");
	}

	/// <summary>
	/// Subclasses override this to fill values into the description; the base returns it unchanged.
	/// </summary>
	protected virtual string DescStringReplaceVariable(string desc, AbilityUpgrade upgrade)
	{
		return desc;
	}

	/// <summary>
	/// Example: 12.0 now and 13.5 at the upgraded staff level gives "12.0" plus colorCode
	/// "(+1.5)[-]". The delta is always formatted "0.0" whatever format is given, and deltas within
	/// ±0.099 are not shown.
	/// </summary>
	protected string FormulaToString(Formula formula, AbilityUpgrade upgrade, string format = "0.0")
	{
		formula.Reset();
		float num = formula.Evaluate(player, this);
		string text = num.ToString(format);
		if (upgrade.mHasUpgrade)
		{
			// The staff level is shared state on this ability, so the current value is kept and
			// restored once the upgraded value has been read.
			short staffLevel = this.staffLevel;
			SetTank(tankData);
			// The raised level must be set before the next Reset and Evaluate so the second value
			// reflects the upgrade.
			SetStaff(staffData, (short)(this.staffLevel + upgrade.mStaffLevelDiff));
			formula.Reset();
			float num2 = formula.Evaluate(player, this) - num;
			if (num2 > 0.099f)
			{
				text = text + AbilityUpgrade.colorCode + "(+" + num2.ToString("0.0") + ")[-]";
			}
			else if (num2 < -0.099f)
			{
				text = text + AbilityUpgrade.colorCode + "(-" + (0f - num2).ToString("0.0") + ")[-]";
			}
			SetTank(tankData);
			SetStaff(staffData, staffLevel);
		}
		return text;
	}

	/// <summary>
	/// With absolute set, magnitudes are compared: -0.20 now and -0.25 upgraded become 0.20 and
	/// 0.25, shown with a "+" delta of 0.05. Deltas within ±0.001 are not shown.
	/// </summary>
	protected string FormulaToStringPercentage(Formula formula, AbilityUpgrade upgrade, bool absolute = false)
	{
		formula.Reset();
		float num = formula.Evaluate(player, this);
		if (absolute)
		{
			num = Mathf.Abs(num);
		}
		string text = GameUtility.PercentageString(num, "0.0");
		if (upgrade.mHasUpgrade)
		{
			short staffLevel = this.staffLevel;
			SetTank(tankData);
			SetStaff(staffData, (short)(this.staffLevel + upgrade.mStaffLevelDiff));
			formula.Reset();
			float num2 = formula.Evaluate(player, this);
			if (absolute)
			{
				num2 = Mathf.Abs(num2);
			}
			num2 -= num;
			if (num2 > 0.001f)
			{
				text = text + AbilityUpgrade.colorCode + "(+" + GameUtility.PercentageString(num2, "0.0") + ")[-]";
			}
			else if (num2 < -0.001f)
			{
				text = text + AbilityUpgrade.colorCode + "(-" + GameUtility.PercentageString(0f - num2, "0.0") + ")[-]";
			}
			SetTank(tankData);
			SetStaff(staffData, staffLevel);
		}
		return text;
	}

	/// <summary>
	/// Custom value 1 is set to the upgrade's min, then its max damage, and each result is
	/// truncated to int. Example: 100 and 120 now, 110 and 130 upgraded gives "100(+10)-120(+10)",
	/// with color codes around each delta. A bound is left bare when its delta is zero.
	/// </summary>
	protected string FormulaToStringDamage(Formula formula, AbilityUpgrade upgrade)
	{
		formula.Reset();
		formula.SetCustomValue(1, upgrade.mMinDamage);
		int num = (int)formula.Evaluate(player, this);
		formula.SetCustomValue(1, upgrade.mMaxDamage);
		int num2 = (int)formula.Evaluate(player, this);
		string text = num.ToString();
		string text2 = num2.ToString();
		if (upgrade.mHasUpgrade)
		{
			short staffLevel = this.staffLevel;
			SetTank(tankData);
			SetStaff(staffData, (short)(this.staffLevel + upgrade.mStaffLevelDiff));
			formula.Reset();
			formula.SetCustomValue(1, upgrade.mMinDamageUpgrade);
			int num3 = (int)formula.Evaluate(player, this) - num;
			formula.SetCustomValue(1, upgrade.mMaxDamageUpgrade);
			int num4 = (int)formula.Evaluate(player, this) - num2;
			if (num3 != 0)
			{
				text = text + AbilityUpgrade.colorCode + "(+" + num3.ToString() + ")[-]";
			}
			if (num4 != 0)
			{
				text2 = text2 + AbilityUpgrade.colorCode + "(+" + num4.ToString() + ")[-]";
			}
			SetTank(tankData);
			SetStaff(staffData, staffLevel);
		}
		return text + "-" + text2;
	}

	/// <summary>
	/// Same scheme as the damage text, but with a single value taken from mHitpoint and
	/// mHitpointUpgrade.
	/// </summary>
	protected string FormulaToStringHitpoint(Formula formula, AbilityUpgrade upgrade)
	{
		formula.Reset();
		formula.SetCustomValue(1, upgrade.mHitpoint);
		int num = (int)formula.Evaluate(player, this);
		string text = num.ToString();
		if (upgrade.mHasUpgrade)
		{
			short staffLevel = this.staffLevel;
			SetTank(tankData);
			SetStaff(staffData, (short)(this.staffLevel + upgrade.mStaffLevelDiff));
			formula.Reset();
			formula.SetCustomValue(1, upgrade.mHitpointUpgrade);
			int num2 = (int)formula.Evaluate(player, this) - num;
			if (num2 != 0)
			{
				text = text + AbilityUpgrade.colorCode + "(+" + num2.ToString() + ")[-]";
			}
			SetTank(tankData);
			SetStaff(staffData, staffLevel);
		}
		return text;
	}

	/// <summary>
	/// Total damage is per-tick damage times the repeat count, truncated after multiplying: 12.5 ×
	/// 4 gives 50.
	/// </summary>
	protected string FormulaToStringDotDamage(Formula dot, Formula repeats, AbilityUpgrade upgrade)
	{
		dot.Reset();
		repeats.Reset();
		dot.SetCustomValue(1, upgrade.mMinDamage);
		int num = (int)(dot.Evaluate(player, this) * repeats.Evaluate(player, this));
		dot.SetCustomValue(1, upgrade.mMaxDamage);
		int num2 = (int)(dot.Evaluate(player, this) * repeats.Evaluate(player, this));
		string text = num.ToString();
		string text2 = num2.ToString();
		if (upgrade.mHasUpgrade)
		{
			short staffLevel = this.staffLevel;
			SetTank(tankData);
			SetStaff(staffData, (short)(this.staffLevel + upgrade.mStaffLevelDiff));
			dot.Reset();
			repeats.Reset();
			dot.SetCustomValue(1, upgrade.mMinDamageUpgrade);
			int num3 = (int)(dot.Evaluate(player, this) * repeats.Evaluate(player, this)) - num;
			dot.SetCustomValue(1, upgrade.mMaxDamageUpgrade);
			int num4 = (int)(dot.Evaluate(player, this) * repeats.Evaluate(player, this)) - num2;
			if (num3 != 0)
			{
				text = text + AbilityUpgrade.colorCode + "(+" + num3.ToString() + ")[-]";
			}
			if (num4 != 0)
			{
				text2 = text2 + AbilityUpgrade.colorCode + "(+" + num4.ToString() + ")[-]";
			}
			SetTank(tankData);
			SetStaff(staffData, staffLevel);
		}
		return text + "-" + text2;
	}

	/// <summary>
	/// Total duration is interval times repeats: 0.5 × 6 shows "3.0", and deltas within ±0.001 are
	/// hidden.
	/// </summary>
	protected string FormulaToStringDotDuration(Formula interval, Formula repeats, AbilityUpgrade upgrade)
	{
		interval.Reset();
		repeats.Reset();
		float num = interval.Evaluate(player, this) * repeats.Evaluate(player, this);
		string text = num.ToString("0.0");
		if (upgrade.mHasUpgrade)
		{
			short staffLevel = this.staffLevel;
			SetTank(tankData);
			SetStaff(staffData, (short)(this.staffLevel + upgrade.mStaffLevelDiff));
			interval.Reset();
			repeats.Reset();
			float num2 = interval.Evaluate(player, this) * repeats.Evaluate(player, this) - num;
			if (num2 > 0.001f)
			{
				text = text + AbilityUpgrade.colorCode + "(+" + num2.ToString("0.0") + ")[-]";
			}
			else if (num2 < -0.001f)
			{
				text = text + AbilityUpgrade.colorCode + "(-" + (0f - num2).ToString("0.0") + ")[-]";
			}
			SetTank(tankData);
			SetStaff(staffData, staffLevel);
		}
		return text;
	}

	/// <summary>
	/// Handles slot, variant and cooldown from the first field and ignores other keys; overrides
	/// can read more keys. A key with no fields throws IndexOutOfRangeException, non-numeric text
	/// throws FormatException, and float.Parse follows the current culture.
	/// </summary>
	protected virtual void SerializeLine(string key, string[] fields)
	{
		if (key != null)
		{
			if (key != "slot")
			{
				if (key != "variant")
				{
					if (key == "cooldown")
					{
						mCooldownValue = float.Parse(fields[0]);
					}
				}
				else
				{
					mVariant = int.Parse(fields[0]);
				}
			}
			else
			{
				mUISlot = int.Parse(fields[0]);
			}
		}
	}

	/// <summary>
	/// The asset named by the tank's key holds blocks that open with "ability &lt;kind&gt;" and
	/// close with "end". Each block of a mapped kind adds a component of that type to go, and its
	/// lines reach SerializeLine. A missing asset yields an empty list.
	/// </summary>
	public static List<AbilityBase> LoadCharacter(TankTable.Data tankData, GameObject go, Player player)
	{
		List<AbilityBase> list = new List<AbilityBase>();
		TextAsset textAsset = ABM.Load<TextAsset>("characters", tankData.mNameKey);
		if (textAsset == null)
		{
			return list;
		}
		string text = textAsset.text;
		// When the asset exposes no text, its raw bytes are decoded with Encoding.Default instead.
		if (text == string.Empty)
		{
			text = Encoding.Default.GetString(textAsset.bytes);
		}
		using (StringReader stringReader = new StringReader(text))
		{
			AbilityBase abilityBase = null;
			while (true)
			{
				string text2 = stringReader.ReadLine();
				if (text2 == null)
				{
					break;
				}
				// Everything from "//" on is stripped, so "cooldown 12.5 // note" yields key
				// "cooldown" and fields [" 12.5"].
				int num = text2.IndexOf("//");
				if (num >= 0)
				{
					text2 = text2.Substring(0, num);
				}
				text2 = text2.Trim();
				int num2 = text2.IndexOfAny(KeySeparators);
				// A line with no separator is all key and no fields, such as "end".
				if (num2 < 0)
				{
					num2 = text2.Length;
				}
				string text3 = text2.Substring(0, num2).Trim();
				string text4 = text2.Substring(num2, text2.Length - num2);
				string[] array = text4.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
				if (text3 == "ability")
				{
					// An "ability" line inside an open block logs an error but still starts the
					// new block; the earlier ability stays in the list.
					if (abilityBase != null)
					{
						Debug.LogError("failed serializing character");
					}
					short key = short.Parse(array[0]);
					// An unknown kind adds nothing, and its lines go to whatever block is still
					// open, normally none.
					if (mTypeMap.TryGetValue(key, out Type value))
					{
						AbilityBase abilityBase2 = go.AddComponent(value) as AbilityBase;
						abilityBase2.mKind = key;
						abilityBase2.mPlayer = player;
						abilityBase2.mIsTankAbility = true;
						abilityBase = abilityBase2;
						list.Add(abilityBase2);
					}
				}
				else if (text3 == "end")
				{
					abilityBase = null;
				}
				else if (abilityBase != null)
				{
					abilityBase.SerializeLine(text3, array);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Builds one ability from "ability_&lt;kind&gt;", returning null if the asset is missing or
	/// the kind is unmapped. "variant" lines split the file into sections, and lines before the
	/// first one count as variant 0. Only the section matching abilityVariant is applied: with
	/// "cooldown 10", "variant 1", "cooldown 8", "variant 2", "cooldown 6", variant 2 gets 6 and
	/// variant 0 gets 10. The ability is returned even when no section matches.
	/// </summary>
	public static AbilityBase TryLoadEquipable(short abilityKind, short abilityVariant, GameObject go, Player player)
	{
		UnityEngine.Object obj = ABM.Load<TextAsset>("characters", "ability_" + abilityKind);
		if (obj == null)
		{
			return null;
		}
		using (StringReader stringReader = new StringReader((obj as TextAsset).text))
		{
			if (mTypeMap.TryGetValue(abilityKind, out Type value))
			{
				AbilityBase abilityBase = go.AddComponent(value) as AbilityBase;
				abilityBase.mKind = abilityKind;
				abilityBase.mPlayer = player;
				abilityBase.mVariant = abilityVariant;
				short num = 0;
				while (true)
				{
					string text = stringReader.ReadLine();
					if (text == null)
					{
						break;
					}
					int num2 = text.IndexOf("//");
					if (num2 >= 0)
					{
						text = text.Substring(0, num2);
					}
					text = text.Trim();
					int num3 = text.IndexOfAny(KeySeparators);
					if (num3 < 0)
					{
						num3 = text.Length;
					}
					string text2 = text.Substring(0, num3).Trim();
					string text3 = text.Substring(num3, text.Length - num3);
					string[] array = text3.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
					if (text2 == "variant")
					{
						num = short.Parse(array[0]);
					}
					// The matching "variant" line itself also reaches SerializeLine, setting
					// mVariant to the same value again.
					if (num == abilityVariant)
					{
						abilityBase.SerializeLine(text2, array);
					}
				}
				return abilityBase;
			}
		}
		return null;
	}

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, which would fail this type initializer and make
	/// every later use of AbilityBase throw TypeInitializationException.
	/// </summary>
	static AbilityBase()
	{
		Dictionary<int, Type> map = new Dictionary<int, Type>();
		map.Add(1, typeof(AbilityObtainable));
		map.Add(1001, typeof(AbilityScope));
		map.Add(1002, typeof(AbilityActiveReload));
		map.Add(1003, typeof(AbilityScopeVisor));
		map.Add(1004, typeof(AbilityChargeTD));
		map.Add(1005, typeof(AbilityWeaponShotgun));
		map.Add(1006, typeof(AbilityWeaponBouncing));
		map.Add(1007, typeof(AbilityWeaponParticleCannon));
		map.Add(1008, typeof(AbilityWeaponFlameThrower));
		map.Add(1009, typeof(AbilityWeaponBulletShower));
		map.Add(1010, typeof(AbilityWeaponChain));
		map.Add(2001, typeof(AbilityBarrage));
		map.Add(2002, typeof(AbilityDeadeye));
		map.Add(2003, typeof(AbilitySuperChargeTD));
		map.Add(2004, typeof(AbilityEnergyStorm));
		map.Add(2005, typeof(AbilityIncinerate));
		map.Add(2006, typeof(AbilityThornArmor));
		map.Add(2007, typeof(AbilityEndlessAmmo));
		map.Add(2008, typeof(AbilityShelter));
		map.Add(2009, typeof(AbilityZeroMovement));
		map.Add(2010, typeof(AbilityLowSpeedField));
		map.Add(2011, typeof(AbilityLightningChain));
		map.Add(2012, typeof(AbilityMultiSlowShot));
		map.Add(2013, typeof(AbilitySureHit));
		map.Add(2014, typeof(AbilityMultiBomb));
		map.Add(2015, typeof(AbilityShootAll));
		map.Add(2017, typeof(AbilityTriAssault));
		map.Add(2019, typeof(AbilityTransformIce));
		map.Add(2020, typeof(AbilityTransformLightning));
		map.Add(2021, typeof(AbilityTrueGuard));
		map.Add(2022, typeof(AbilityBuffAll));
		map.Add(3001, typeof(AbilitySpeedBoost));
		map.Add(3002, typeof(AbilityEmittedShield));
		map.Add(3003, typeof(AbilityBlink));
		map.Add(3004, typeof(AbilityReversal));
		map.Add(3005, typeof(AbilityPrey));
		map.Add(3006, typeof(AbilityBurnOnHit));
		map.Add(3007, typeof(AbilitySlowOnHit));
		map.Add(3008, typeof(AbilityLeechOnHit));
		map.Add(3009, typeof(AbilityDeflectOnHitTaken));
		map.Add(3010, typeof(AbilityReductionOnHitTaken));
		map.Add(3011, typeof(AbilityReloadSpeedOnHitTaken));
		map.Add(4001, typeof(AbilitySprint));
		map.Add(4004, typeof(AbilityShield));
		map.Add(4002, typeof(AbilitySlowshot));
		map.Add(4003, typeof(AbilityDoubleShot));
		map.Add(4005, typeof(AbilityFirebomb));
		map.Add(4006, typeof(AbilityHomingShell));
		map.Add(4007, typeof(AbilityMultiAttack));
		map.Add(4008, typeof(AbilityPiercingShell));
		map.Add(4009, typeof(AbilityErosion));
		map.Add(4010, typeof(AbilityLeech));
		map.Add(4011, typeof(AbilityHammer));
		map.Add(4012, typeof(AbilityInvisibility));
		map.Add(4013, typeof(AbilityStatBoost));
		map.Add(4014, typeof(AbilityForgeArmor));
		map.Add(4015, typeof(AbilityTriAttack));
		map.Add(4016, typeof(AbilityStickyBomb));
		map.Add(4017, typeof(AbilityMultiSlowShotMinor));
		map.Add(4018, typeof(AbilityRandomEffectShot));
		map.Add(4019, typeof(AbilityHarass));
		map.Add(4020, typeof(AbilityMultiHomingMissile));
		map.Add(4021, typeof(AbilityBurnDown));
		map.Add(4022, typeof(AbilityRepair));
		map.Add(4023, typeof(AbilityInvulnerability));
		map.Add(3012, typeof(AbilityChargeEnhance));
		map.Add(3013, typeof(AbilityMerciless));
		map.Add(3014, typeof(AbilityLuckyNumber));
		map.Add(3015, typeof(AbilitySteadyFighter));
		map.Add(3016, typeof(AbilityClutchFighter));
		map.Add(3017, typeof(AbilityMiracle));
		map.Add(3018, typeof(AbilityPreyOnAilment));
		map.Add(3019, typeof(AbilityErodeOnHit));
		map.Add(3020, typeof(AbilityAssassinate));
		map.Add(3021, typeof(AbilitySniper));
		map.Add(3022, typeof(AbilityReloadOnKill));
		map.Add(3023, typeof(AbilityBuffOnKill));
		map.Add(3024, typeof(AbilityBuffOnHit));
		map.Add(3025, typeof(AbilityStockpileOnHit));
		map.Add(3026, typeof(AbilityStockpileOnKill));
		map.Add(3027, typeof(AbilityHitStreak));
		map.Add(3028, typeof(AbilityPierceOnPartition));
		map.Add(3029, typeof(AbilityWeaknessProtection));
		map.Add(3030, typeof(AbilityChargeOnAbilityActivation));
		map.Add(2023, typeof(AbilityTurretMode));
		map.Add(2024, typeof(AbilityTransformShotgun));
		map.Add(2025, typeof(AbilityHarassMissile));
		map.Add(2026, typeof(AbilityLaser));
		map.Add(2027, typeof(AbilityHealingCircle));
		map.Add(2018, typeof(AbilityConeBarrage));
		map.Add(4024, typeof(AbilityHarassShot));
		map.Add(4025, typeof(AbilityMineLauncher));
		map.Add(3031, typeof(AbilitySelfHeal));
		map.Add(3032, typeof(AbilityChainAttack));
		map.Add(3033, typeof(AbilityVengeance));
		map.Add(3034, typeof(AbilityBuffOnRangedHit));
		map.Add(3035, typeof(AbilityBuffOnHitTakenWithTeam));
		map.Add(3036, typeof(AbilityBuffOnHitWithoutTeam));
		map.Add(3037, typeof(AbilityBuffOnStackedTeamKill));
		map.Add(3038, typeof(AbilityBuffOnStackedHit));
		map.Add(3039, typeof(AbilityBuffOnHitPart));
		map.Add(3040, typeof(AbilityBuffOnHitTakenPart));
		map.Add(3041, typeof(AbilityImmuneOnHitTaken));
		map.Add(4026, typeof(AbilityEnergyBarrier));
		map.Add(4027, typeof(AbilityMistForm));
		map.Add(4028, typeof(AbilityWraithForm));
		map.Add(4029, typeof(AbilityHasteCircle));
		map.Add(4030, typeof(AbilityDiscord));
		map.Add(4031, typeof(AbilityProjectedBarrier));
		map.Add(4032, typeof(AbilityHeavenLight));
		map.Add(4033, typeof(AbilityWhirlpool));
		map.Add(2028, typeof(AbilityDroneAttack));
		map.Add(2030, typeof(AbilityImmunityCircle));
		map.Add(2029, typeof(AbilityTimedBomb));
		map.Add(2031, typeof(AbilityWhirlpoolUlt));
		map.Add(2032, typeof(AbilitySlaughterZone));
		map.Add(2033, typeof(AbilityKamikaze));
		map.Add(2034, typeof(AbilityBind));
		map.Add(4034, typeof(AbilityTaggedShot));
		map.Add(4035, typeof(AbilityReloadBuff));
		map.Add(4036, typeof(AbilitySureHitMinor));
		map.Add(4037, typeof(AbilitySlowingLaser));
		map.Add(4038, typeof(AbilityShotgun));
		map.Add(4039, typeof(AbilityAimBuff));
		map.Add(4040, typeof(AbilitySlowingAura));
		map.Add(4041, typeof(AbilityParticleScreen));
		map.Add(4042, typeof(AbilityDefenseBuff));
		map.Add(4043, typeof(AbilityErodeGrenade));
		map.Add(4044, typeof(AbilityAtkDefBuff));
		map.Add(4045, typeof(AbilityThornArmorMinor));
		map.Add(4046, typeof(AbilityDoubleHomingMissile));
		map.Add(4047, typeof(AbilityDragonRise));
		mTypeMap = map;
	}
}
