/// <summary>
/// Skill trigger conditions as short values, and SkillTable's kind enum, which holds only Null (0).
/// </summary>
public enum SkillTrigger : short
{
	Nothing = 0,
	HitpointAbove = 1,
	HitpointAboveWithSturdy = 2,
	HitpointBelow = 3,
	KillStockpile = 4,
	HitStockpile = 5,
	OpeningPeriod = 6,
	LastFewBullets = 7,
}

public partial class SkillTable
{
	public enum Kind : short
	{
		Null = 0,
	}
}
