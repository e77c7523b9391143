// Namespace imported by VehicleItem; none of its types is used there, so it holds only this marker.
namespace UI
{
	internal static class UINamespace { }
}
