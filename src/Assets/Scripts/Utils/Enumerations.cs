/// <summary>
/// Holds achievement identifiers as compile-time string constants, so callers name each achievement
/// by field instead of repeating its literal.
/// </summary>
public static class GPGSIds
{
    public const string achievement_veteran = "YOUR_ACHIEVEMENT_VETERAN_ID";
    public const string achievement_ranked_winner = "YOUR_ACHIEVEMENT_RANKED_WINNER_ID";
    public const string achievement_champion = "YOUR_ACHIEVEMENT_CHAMPION_ID";
    public const string achievement_elite = "YOUR_ACHIEVEMENT_ELITE_ID";
    public const string achievement_im_mvp = "YOUR_ACHIEVEMENT_IM_MVP_ID";
}
