// Namespace imported by the Ladder* panels; none of its types is used there, so it holds only this marker.
namespace Parameters
{
	internal static class ParametersNamespace { }
}
