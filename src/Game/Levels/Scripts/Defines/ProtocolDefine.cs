// Namespace imported by VerifyAndLaunch; none of its types is used there, so it holds only this marker.
namespace ProtocolDefine
{
	internal static class ProtocolDefineNamespace { }
}
