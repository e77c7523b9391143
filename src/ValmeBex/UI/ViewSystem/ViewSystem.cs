// Namespace imported by GuideChooseTank; none of its types is used there, so it holds only this marker.
namespace ValmeBex.UI.ViewSystem
{
	/// <summary>
	/// Keeps the namespace declared so the import of it still compiles.
	/// </summary>
	internal static class ViewSystemNamespace { }
}
