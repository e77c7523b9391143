/*
 * Static helpers for the client UI and gameplay screens. Text helpers wrap strings in NGUI bracket
 * markup and build localized labels through Localization2 keys formed from enum integers or table
 * name keys. Time helpers turn server seconds into local dates and short duration strings. Table
 * helpers read vehicle, staff, skill and mastery tables to build stats and ability descriptions,
 * and scene helpers reparent transforms, project world points to UI space and load the lobby. The
 * only mutable shared state is the lazily built noise texture; the public dimension and ability
 * methods all go through private helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DataStructure;

public static class GameUtility
{
	public const string LobbyLevel = "Lobby";
	public const string TutorialEndLevel = "TutorialEnd";

	// unix epoch on the local clock: DateOrigin.AddSeconds(serverSeconds) is local time
	public static readonly DateTime DateOrigin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();

	/// <summary>
	/// Returned by WorldToScreenPosition when a point cannot be shown, so a widget placed there
	/// lands far off screen.
	/// </summary>
	public static readonly Vector3 invisibleSS = new Vector3(-100000f, -100000f, 0f);
	public static readonly Vector3 Abyss = new Vector3(0f, -10000f, 0f);

	public static readonly Color RewardRedeemTextEffectColor = new Color(1f, 0.82f, 0.27f, 1f);
	public static readonly Color RewardRedeemTextEffectComplementaryColor = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// Hex RRGGBBAA strings for NGUI colour tags, indexed 0..4 by both the staff rating and the
	/// staff level tier below.
	/// </summary>
	static readonly string[] RatingColors = { "FFFFFFFF", "4ECA59FF", "4B9CD8FF", "FC96FAFF", "F69122FF" };
	/// <summary>
	/// Built on the first NoiseTexture call and reused after that.
	/// </summary>
	static Texture2D mNoise;

	#region Text
	public static string Bold(string s) { return "[b]" + s + "[/b]"; }

	public static string Italic(string s) { return "[i]" + s + "[/i]"; }

	public static string BoldItalic(string s) { return "[b][i]" + s + "[/i][/b]"; }

	public static string ColoredString(string s, string hexColor) { return "[" + hexColor + "]" + s + "[-]"; }

	public static string ColoredString(string s, Color color)
	{
		// Color32 turns each channel into a 0..255 byte, so Color(1,0,0,1) becomes "FF0000FF" and
		// then "[FF0000FF]s[-]".
		Color32 c = color;
		return ColoredString(s, c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2"));
	}

	// names come NUL-padded from the wire
	public static string TrimString(string s)
	{
		// Null becomes empty; text is cut at the first NUL and then trimmed, so "Bob\0\0" gives
		// "Bob".
		if (s == null) return string.Empty;
		int end = s.IndexOf('\0');
		if (end >= 0) s = s.Substring(0, end);
		return s.Trim();
	}

	public static string TrimAndEntailString(string s, int maxLength)
	{
		s = TrimString(s);
		// The limit applies after trimming, and the ellipsis is added on top, so "Commander" with
		// 5 gives "Comma..." (8 characters).
		return s.Length > maxLength ? s.Substring(0, maxLength) + "..." : s;
	}

	public static string PercentageString(float value, string format)
	{
		// The value is a fraction: 0.256 with "0.#" gives "25.6%".
		return (value * 100f).ToString(format) + "%";
	}

	/// <summary>
	/// "N0" uses the current culture's group separator, for example 1234567 gives "1,234,567" under
	/// en-US.
	/// </summary>
	public static string AmountString(long amount) { return amount.ToString("N0"); }

	public static string AugmentTypeToString(AugmentType type)
	{
		return Localization2.Get("augment_type_" + (int)type);
	}

	public static string GetErrorCodeStr(ErrorCode code)
	{
		return Localization2.Get("error_code_" + (int)code);
	}

	public static string QuestGoalString(QuestGoal goal, int conditionData)
	{
		string s = Localization2.Get("quest_goal_" + (int)goal);
		// Only templates with a {1} slot take the data. For OwnTank the number is a tank kind and
		// is replaced by that tank's name; if the kind is not in the table, the raw number stays.
		if (s.Contains("{1}"))
		{
			string data = conditionData.ToString();
			TankTable.Data tank = goal == QuestGoal.OwnTank ? TankTable.Get((short)conditionData) : null;
			if (tank != null) data = Localization2.Get(tank.mNameKey);
			s = s.Replace("{1}", data);
		}
		return s;
	}

	// system mails carry a localization key as their name
	public static string MailNameString(string name)
	{
		string key = TrimString(name);
		string s = Localization2.Get(key);
		// Keys without a translation show the trimmed key itself instead of nothing.
		return string.IsNullOrEmpty(s) ? key : s;
	}

	public static string MailDescString(string name)
	{
		return Localization2.Get(TrimString(name) + "_desc");
	}

	public static string GetStaffRatingColor(short rating)
	{
		// Rating 1 maps to index 0; values below 1 clamp to 0 and values above 5 clamp to 4.
		return RatingColors[Mathf.Clamp(rating - 1, 0, RatingColors.Length - 1)];
	}

	public static string GetStaffLevelColor(short level)
	{
		// Checks run from the top, so levels 0-4 give tier 0, 5-8 give 1, 9-11 give 2, 12 and up
		// give 3, and reaching Defines.NumStaffLevels gives 4.
		int tier = level >= Defines.NumStaffLevels ? 4 : level >= 12 ? 3 : level >= 9 ? 2 : level >= 5 ? 1 : 0;
		return RatingColors[tier];
	}

	public static string GetCrewName(short crewKind, bool withColor)
	{
		CrewTable.Data data = CrewTable.Get(crewKind);
		// An unknown crew kind yields an empty name.
		if (data == null) return string.Empty;
		string name = Localization2.Get(data.mNameKey);
		return withColor ? ColoredString(name, GetStaffRatingColor(data.mRating)) : name;
	}

	public static string GetRewardName(Reward reward)
	{
		if (reward == null) return string.Empty;
		// The reward's own text wins; the switch covers only types whose ToString gives nothing,
		// and any other type ends empty.
		string s = reward.ToString();
		if (!string.IsNullOrEmpty(s)) return s;
		switch (reward.mType)
		{
			case RewardType.Chest:
				return Localization2.Get("chest_" + reward.mShortParam);
			case RewardType.Experience:
				return Localization2.Get("experience");
			case RewardType.Activity:
				return Localization2.Get("activity");
			case RewardType.TrialCard:
				{
					TankTable.Data tank = TankTable.Get(reward.mShortParam);
					return tank != null ? Localization2.Get(tank.mNameKey) : string.Empty;
				}
		}
		return string.Empty;
	}

	public static string RewardSprite(Reward reward)
	{
		if (reward == null) return string.Empty;
		switch (reward.mType)
		{
			case RewardType.Tank:
			case RewardType.TrialCard:
				// Tanks and trial cards share the small tank icon of their kind; other types get
				// their sprite from RewardItem.
				return "tank_small_" + reward.mShortParam;
			case RewardType.Mastery:
				return "MasteryIcon";
		}
		return RewardItem.GetSprite(reward);
	}

	public static string GetChestIcon(short quality, bool big)
	{
		return (big ? "chest_big_" : "icon_chest_quality_") + quality;
	}

	// UILabel symbol of a blue VIP: vip[y][s]<level>, as chat shows it
	public static string GetBlueVipSprite(BlueVipInfo info)
	{
		if (info == null || !info.IsVipValid()) return string.Empty;
		// A year and super VIP of level 3 gives "vipys3".
		return "vip" + (info.isBlueYearVip ? "y" : string.Empty) + (info.isBlueSuperVip ? "s" : string.Empty) + info.blueVipLevel;
	}

	public static string GetBlueVipSpriteName(BlueVipInfo info)
	{
		string sprite = GetBlueVipSprite(info);
		// The colon prefix is added only when there is a sprite, so an invalid VIP gives no stray
		// ":".
		return sprite.Length > 0 ? ":" + sprite : string.Empty;
	}

	public static string GetCPOrder(GoodsTable.Data data, int number)
	{
		Account a = LocalAccount.Data;
		// Order id is zone_account_goodsKind_number_time; without an account, zone and account are
		// 0, e.g. "0_0_5_1_<sysTime>".
		return string.Format("{0}_{1}_{2}_{3}_{4}", a != null ? a.mZoneId : 0, a != null ? a.mAccountID : 0, data.mKind, number, Timer.sysTime);
	}

	public static string GetPassiveSkillDesc(SkillTable.Data skill, short level, int nextLevelDelta)
	{
		if (skill == null) return string.Empty;
		// Level 0 is shown with level-1 values.
		int lv = Mathf.Max(level, 1);
		string s = Localization2.Get(skill.mDescId);
		// Each placeholder {i} takes augmentation i. The loop runs before the trigger cap
		// replacement, so when an augmentation exists at index 2 it fills {2} first.
		for (int i = 0; i < skill.mAugmentations.Length; ++i)
		{
			SkillTable.Augmentation aug = skill.mAugmentations[i];
			if (aug != null)
				s = s.Replace("{" + i + "}", SkillValueString(aug.mBase, aug.mIncrement, lv, nextLevelDelta, true));
		}
		return s.Replace("{2}", SkillValueString(skill.mTriggerCap, skill.mTriggerCapDiff, lv, nextLevelDelta, false));
	}

	static string SkillValueString(float baseValue, float increment, int level, int delta, bool percentage)
	{
		// Value is |base + increment × (level − 1)|: base 0.1, increment 0.02, level 3 gives 0.14,
		// shown as "14%". With delta 2 the suffix is "(+4%)" in AbilityUpgrade.colorCode, closed
		// by "[-]".
		float v = Mathf.Abs(baseValue + increment * (level - 1));
		string s = percentage ? PercentageString(v, "0.#") : v.ToString("0.#");
		if (delta > 0)
		{
			float d = Mathf.Abs(increment * delta);
			s += AbilityUpgrade.colorCode + "(+" + (percentage ? PercentageString(d, "0.#") : d.ToString("0.#")) + ")[-]";
		}
		return s;
	}

	public static string TimeStringWithColon(long seconds)
	{
		if (seconds < 0) seconds = 0;
		// Hours are not wrapped at 24: 90061 seconds gives "25:01:01"; negative input shows
		// 00:00:00.
		return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds % 3600 / 60, seconds % 60);
	}

	public static string TimeString(long seconds)
	{
		if (seconds < 0) seconds = 0;
		// Only the two largest non-zero units show: 90061 gives 1 day 1 hour, and anything under a
		// minute shows seconds alone.
		long d = seconds / 86400, h = seconds % 86400 / 3600, m = seconds % 3600 / 60, s = seconds % 60;
		if (d > 0) return d + Localization2.Get("days_abbrev") + " " + h + Localization2.Get("hours_abbrev");
		if (h > 0) return h + Localization2.Get("hours_abbrev") + " " + m + Localization2.Get("minutes_abbrev");
		if (m > 0) return m + Localization2.Get("minutes_abbrev") + " " + s + Localization2.Get("seconds_abbrev");
		return s + Localization2.Get("seconds_abbrev");
	}

	public static string LogoutTimeToString(long logoutTime)
	{
		// A logout time in the future counts as 0 elapsed; under an hour shows at least 1 minute,
		// so 30 seconds reads as 1 minute.
		long passed = Math.Max(0L, Timer.sysTime - logoutTime);
		if (passed < 3600) return string.Format(Localization2.Get("logout_minutes_ago"), Math.Max(1L, passed / 60));
		if (passed < 86400) return string.Format(Localization2.Get("logout_hours_ago"), passed / 3600);
		return string.Format(Localization2.Get("logout_days_ago"), passed / 86400);
	}
	#endregion

	#region Dates
	public static DateTime GetDateTime(long seconds) { return DateOrigin.AddSeconds(seconds); }

	/// <summary>
	/// Compares local calendar dates, so two times on either side of local midnight are different
	/// days.
	/// </summary>
	public static bool IsSameDay(long a, long b) { return GetDateTime(a).Date == GetDateTime(b).Date; }

	// days from the given time to today: 0 is today
	public static int IsToday(long seconds) { return (GetDateTime(Timer.sysTime).Date - GetDateTime(seconds).Date).Days; }
	#endregion

	#region Account
	public static bool Affordable(Currency currency, long amount)
	{
		Account a = LocalAccount.Data;
		switch (currency)
		{
			// Currencies other than these three always count as affordable.
			case Currency.Gold: return a.mGold >= amount;
			case Currency.Diamond: return a.mDiamond >= amount;
			case Currency.Ticket: return a.mTicket >= amount;
		}
		return true;
	}

	public static bool HasWPStoreItem(WPStoreTable.Data data)
	{
		if (data == null) return false;
		// Tanks count only when the inventory entry is marked owned; exteriors count when present
		// at all. Other store types give false.
		if (data.mType == (int)ERewardType.TANK)
		{
			Instance.Vehicle v = LocalInventory.GetVehicleByKind(data.mKind);
			return v != null && v.mOwned;
		}
		if (data.mType == (int)ERewardType.EXTERIOR)
			return LocalInventory.GetExteriorByKind(data.mKind) != null;
		return false;
	}
	#endregion

	#region Vehicles, staff
	public static bool GetVehicleMasteryCouldGet(Instance.Vehicle vehicle)
	{
		if (vehicle == null) return false;
		foreach (MasteryTable.Data m in MasteryTable.GetOwnedMasteryList(vehicle.mKind))
		{
			// Each mastery has a redeem bit at (mKind % 100) − 1, so kind 203 uses bit 2. A
			// mastery can be claimed when the requirement is met and its bit is still clear.
			if (vehicle.mMastery >= m.mRequireMent && (vehicle.mMasteryRedeemRecord & (1L << ((m.mKind % 100) - 1))) == 0)
				return true;
		}
		return false;
	}

	// augmentations of the mastery steps the owned vehicle has reached
	public static List<SkillTable.Augmentation> GetVehicleMasteryAugmentation(short vehicleKind)
	{
		List<SkillTable.Augmentation> list = new List<SkillTable.Augmentation>();
		Instance.Vehicle vehicle = LocalInventory.GetVehicleByKind(vehicleKind);
		if (vehicle == null) return list;
		foreach (MasteryTable.Data m in MasteryTable.GetOwnedMasteryList(vehicleKind))
		{
			// Steps whose requirement is not met yet are skipped, as are null augmentations.
			SkillTable.Data skill = vehicle.mMastery >= m.mRequireMent ? SkillTable.Get(m.mSkillKind) : null;
			if (skill == null) continue;
			foreach (SkillTable.Augmentation aug in skill.mAugmentations)
				if (aug != null) list.Add(aug);
		}
		return list;
	}

	static AbilityBase FindTankAbility(short tankKind, short abilityKind, out SkillTable.Data skill)
	{
		skill = null;
		// The tank's own abilities are searched first and return with a null skill. After that,
		// masteries whose skill grants the ability return the skill's variant together with the
		// skill.
		List<AbilityBase> abilities = TankTable.GetAbilities(tankKind);
		if (abilities != null)
			foreach (AbilityBase a in abilities)
				if (a != null && a.kind == abilityKind) return a;
		foreach (MasteryTable.Data m in MasteryTable.GetOwnedMasteryList(tankKind))
		{
			skill = SkillTable.Get(m.mSkillKind);
			if (skill != null && skill.mAbility == abilityKind)
				return SkillTable.GetAbility(skill.mAbility, skill.mAbilityVariant);
		}
		// Cleared again because the loop leaves the last skill it checked in the out value.
		skill = null;
		return null;
	}

	public static string TankAbilityDescString(short tankKind, short abilityKind, AbilityUpgrade upgrade)
	{
		SkillTable.Data skill;
		AbilityBase ability = FindTankAbility(tankKind, abilityKind, out skill);
		if (ability == null) return string.Empty;
		// The tank must be set before a description is built. A mastery ability also gets its
		// skill at level 1 and is described through that skill.
		ability.SetTank(TankTable.Get(tankKind));
		if (skill == null) return ability.GetDesc(upgrade);
		ability.SetSkill(skill, 1);
		return ability.GetDesc(skill, upgrade);
	}

	public static string TankAbilityDescString(Instance.Vehicle vehicle, short abilityKind, AbilityUpgrade upgrade)
	{
		return TankAbilityDescString(vehicle.mKind, abilityKind, upgrade);
	}

	public static float GetTankAbilityCooldown(short tankKind, short abilityKind)
	{
		SkillTable.Data skill;
		AbilityBase ability = FindTankAbility(tankKind, abilityKind, out skill);
		// Zero when neither the tank nor its masteries provide the ability.
		return ability != null ? ability.cooldownValue : 0f;
	}

	// charge attack of the tank (AbilityChargeTD): damage bonus at full charge, and the time it takes
	public static void BegForChargeAttackCof(short vehicleKind, out float endper, out float begper)
	{
		// Both outputs stay 0 unless the tank has an AbilityChargeTD with a damage buff; the first
		// such ability is used.
		endper = begper = 0f;
		List<AbilityBase> abilities = TankTable.GetAbilities(vehicleKind);
		if (abilities == null) return;
		foreach (AbilityBase a in abilities)
		{
			AbilityChargeTD charge = a as AbilityChargeTD;
			if (charge != null && charge.maxDamageBuff != null)
			{
				endper = charge.maxDamageBuff.Evaluate(null, charge);
				begper = charge.maxDuration != null ? charge.maxDuration.Evaluate(null, charge) : 0f;
				return;
			}
		}
	}

	public static void CalcStaffAugmentModifier(Instance.Staff staff, short index, out float modifier, out AugmentType type)
	{
		modifier = 0f;
		type = AugmentType.Count;
		StaffTable.Data data = staff != null ? StaffTable.Get(staff.mKind) : null;
		// Missing staff or data, or an index out of range, leaves modifier 0 and type Count.
		if (data == null || index < 0 || index >= data.mAugmentations.Count) return;
		StaffTable.Augmentation aug = data.mAugmentations[index];
		type = aug.mType;
		// Linear in level: base 5, delta 1.5 and level 4 give 11.
		modifier = aug.mBaseData + staff.mLevel * aug.mDeltaData;
	}

	// radar of 5 dimensions (damage, armor, hit points, fire rate, speed) on a 0..10 scale
	public static float[] CalcTankDimensionValus(Instance.Vehicle vehicle, bool final, bool charge)
	{
		return CalcTankDimensionValus(vehicle.mKind, vehicle.mStaffs, vehicle.mExterior, final, charge);
	}

	public static float[] CalcTankDimensionValus(short tankKind)
	{
		// Base radar for a bare tank: no staff, exterior 0, final off, charge on.
		return CalcTankDimensionValus(tankKind, null, 0, false, true);
	}

	static float[] CalcTankDimensionValus(short kind, short[] staffs, short exterior, bool final, bool charge)
	{
		float[] values = new float[5];
		// An unknown kind gives five zeros.
		if (TankTable.Get(kind) == null) return values;
		float min, max, baseVal;
		AttributeHelp.Calc(AugmentType.Damage, kind, staffs, exterior, out min, out max, out baseVal, final, final, final, charge, final);
		// Damage uses the midpoint of the min/max roll.
		values[0] = (min + max) * 0.5f / AttributeMaxValue.Damage;
		AttributeHelp.Calc(AugmentType.Armor, kind, staffs, exterior, out min, out max, out baseVal, final, final, final, charge, final);
		values[1] = (100f / max - 1f) / AttributeMaxValue.Defense;   // the armor behind AttributeHelp's damage taken, 100 / (1 + armor)
		AttributeHelp.Calc(AugmentType.Hitpoint, kind, staffs, exterior, out min, out max, out baseVal, final, final, final, charge, final);
		values[2] = max / AttributeMaxValue.HP;
		AttributeHelp.Calc(AugmentType.ReloadTime, kind, staffs, exterior, out min, out max, out baseVal, final, final, final, charge, final);
		// With max 10 this gives (8 − 6) / 6 ≈ 0.33, so 3.3 on the radar; a non-positive max gives
		// 0.
		values[3] = max > 0f ? (8f - 60f / max) / 6f : 0f;
		AttributeHelp.Calc(AugmentType.SpeedLimit, kind, staffs, exterior, out min, out max, out baseVal, final, final, final, charge, final);
		values[4] = max / AttributeMaxValue.Speed;
		for (int i = 0; i < values.Length; ++i)
			values[i] = Mathf.Max(0f, values[i] * 10f);
		return values;
	}
	#endregion

	#region Transforms, rendering
	public static void CollectComponents<T>(this Transform root, List<T> result)
	{
		// Includes inactive objects and the root itself, and appends to whatever the list already
		// holds.
		result.AddRange(root.GetComponentsInChildren<T>(true));
	}

	public static T Find<T>(Transform root, string name) where T : Component
	{
		// Depth-first, root first; the first object with the name ends the search even if it lacks
		// a T, giving null.
		if (root.name == name) return root.GetComponent<T>();
		for (int i = 0; i < root.childCount; ++i)
		{
			T found = Find<T>(root.GetChild(i), name);
			if (found != null) return found;
		}
		return null;
	}

	public static void Parent(Transform child, Transform parent)
	{
		// Local position, rotation and scale are reset, and only the child's own object takes the
		// parent's layer, not its descendants.
		child.parent = parent;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		child.localScale = Vector3.one;
		child.gameObject.layer = parent.gameObject.layer;
	}

	public static bool AncestorCheck(Transform ancestor, Transform t)
	{
		// The transform itself counts as its own ancestor.
		for (; t != null; t = t.parent)
			if (t == ancestor) return true;
		return false;
	}

	public static void RecursiveSetLayer(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		for (int i = 0; i < root.childCount; ++i)
			RecursiveSetLayer(root.GetChild(i), layer);
	}

	// world point to the fixed UI space (origin at the screen centre); behind the camera gives invisibleSS
	public static Vector3 WorldToScreenPosition(Vector3 world, float depth = 0f, float lift = 0f)
	{
		Camera cam = Camera.main;
		if (cam == null) return invisibleSS;
		Vector3 vp = cam.WorldToViewportPoint(world);
		if (vp.z < 0f) return invisibleSS;
		// Viewport 0.5 maps to 0, so x 0.75 on a 1280-wide fixed screen gives 320; lift moves y up
		// and depth becomes z.
		return new Vector3((vp.x - 0.5f) * FixedScreen.width, (vp.y - 0.5f) * FixedScreen.height + lift, depth);
	}

	public static void MoveScrollEnd(UIScrollView scroll, bool animate)
	{
		if (scroll == null || scroll.panel == null) return;
		// Bounds are refreshed first so they include content added this frame.
		scroll.InvalidateBounds();
		Bounds b = scroll.bounds;
		Vector4 clip = scroll.panel.finalClipRegion;
		// If the content fits in the clip or cannot scroll vertically, it is just reset to its
		// start.
		if (!scroll.canMoveVertically || b.size.y <= clip.w)
		{
			scroll.ResetPosition();
			return;
		}
		if (!animate)
		{
			// A vertical drag amount of 1 is the bottom end.
			scroll.SetDragAmount(0f, 1f, false);
			return;
		}
		// Moves the panel so the content bottom meets the clip bottom, with soft clip padding
		// taken off, then springs there at strength 13.
		float bottom = b.min.y + clip.w * 0.5f;
		if (scroll.panel.clipping == UIDrawCall.Clipping.SoftClip) bottom -= scroll.panel.clipSoftness.y;
		Vector3 target = scroll.transform.localPosition;
		target.y += clip.y - bottom;
		SpringPanel.Begin(scroll.panel.gameObject, target, 13f);
	}

	public static void BeginParticleLoops(List<ParticleSystem> systems)
	{
		foreach (ParticleSystem ps in systems)
			if (ps != null) { ps.gameObject.SetActive(true); ps.loop = true; ps.Play(); }
	}

	public static void StopParticleLoops(List<ParticleSystem> systems)
	{
		foreach (ParticleSystem ps in systems)
			if (ps != null) { ps.loop = false; ps.Stop(); }
	}

	// the shared noise texture the wind/fade shaders sample as "_Noise"
	public static Texture2D NoiseTexture()
	{
		if (mNoise == null)
		{
			// A 64×64 repeating grey texture, filled row by row: x is i % 64, y is i / 64, 8
			// pixels per noise unit. The ×0.5 + 0.5 maps samples from −1..1 to 0..1.
			mNoise = new Texture2D(64, 64);
			mNoise.name = "_Noise";
			mNoise.wrapMode = TextureWrapMode.Repeat;
			Color[] pixels = new Color[64 * 64];
			for (int i = 0; i < pixels.Length; i++)
			{
				float v = (float)(PerlinNoise.Sample(i % 64 / 8.0, i / 64 / 8.0, 0.5, 8) * 0.5 + 0.5);
				pixels[i] = new Color(v, v, v, 1f);
			}
			mNoise.SetPixels(pixels);
			mNoise.Apply();
		}
		return mNoise;
	}
	#endregion

	#region Levels
	// keeps the boot objects (the root tagged "stable") and loads the lobby through the loader scene
	public static void LoadLobbyLevel(bool withBackground)
	{
		// The stable root is kept alive across the scene change.
		GameObject stable = GameObject.FindGameObjectWithTag("stable");
		if (stable != null) UnityEngine.Object.DontDestroyOnLoad(stable);
		LevelLoader.Load(LobbyLevel, withBackground);
	}

	// back to the lobby after a match; after the controls tutorial the "TutorialEnd" scene comes on top
	public static void LoadLobbyLevelGameEnd(bool tutorialEnd)
	{
		if (tutorialEnd)
		{
			// The flag is cleared and the end scene is queued before the lobby load starts, so it
			// loads with the lobby.
			Tutorials.completed = false;
			LevelLoader.AddRemote(TutorialEndLevel);
		}
		LoadLobbyLevel(true);
	}
	#endregion
}
