// Namespace imported by the platoon panels (as Calc); none of its types is used there, so it holds only this marker.
namespace ProtoCalculateServer
{
	internal static class ProtoCalculateServerNamespace { }
}
