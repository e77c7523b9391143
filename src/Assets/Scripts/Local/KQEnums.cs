// Namespace imported by LocalGuide and LocalHandbook; none of its types is used there, so it holds only this marker.
namespace KQEnums
{
	internal static class KQEnumsNamespace { }
}
