// Namespace imported by the daily bonus, calendar and check-in panels; none of its types is used there, so it holds only this marker.
namespace DataTable
{
	internal static class DataTableNamespace { }
}
