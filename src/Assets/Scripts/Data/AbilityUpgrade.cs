/*
 * Holds an ability's upgrade data: current and upgraded damage range and hitpoints, a parameter
 * upgrade, a staff level difference and a colour tag.
 */
using UnityEngine;

public class AbilityUpgrade
{
  public AbilityUpgrade(int staffLevelDiff)
  {
    mStaffLevelDiff = staffLevelDiff;
  }

  public bool mHasUpgrade;
  public int mStaffLevelDiff;
  public float mParamUpgrade;
  public int mMinDamage;
  public int mMaxDamage;
  public int mHitpoint;
  public int mMinDamageUpgrade;
  public int mMaxDamageUpgrade;
  public int mHitpointUpgrade;

  public static readonly string colorCode = "[51c059]";
};
