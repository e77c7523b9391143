// Namespace imported by StaffUpgradePanel; none of its types is used there, so it holds only this marker.
namespace ClientServiceProtocol
{
	internal static class ClientServiceProtocolNamespace { }
}
