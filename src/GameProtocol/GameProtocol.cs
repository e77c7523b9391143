// Aliased as Protocol by ReportPanel3 and RP3RewardPanel2, which use nothing of it.
namespace GameProtocol
{
	/// <summary>
	/// Kept as an empty class so the namespace exists for those alias directives.
	/// </summary>
	internal static class GameReportInfoProtocol { }
}
