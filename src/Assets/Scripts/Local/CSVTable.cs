// Namespace imported by LocalHandbook; none of its types is used there, so it holds only this marker.
namespace CSVTable
{
	internal static class CSVTableNamespace { }
}
