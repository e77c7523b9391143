// The project's delegate types: a namespace, so both `using Delegates;` and `Delegates.Void` work.
namespace Delegates
{
    public delegate void Void();
    public delegate void Bool(bool value);
    public delegate void Long(long value);
    public delegate void Callback1(object data);
    public delegate void Message(System.IO.BinaryReader reader);
}
