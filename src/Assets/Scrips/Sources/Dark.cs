// Namespace imported by the Ladder season pages; none of its types is used there, so it holds only this marker.
namespace Dark
{
	internal static class DarkNamespace { }
}
