/*
 * Six event kinds valued 0 to 5, and a handler delegate that is given only the sender.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace Events
{
    public enum EventKind
    {
        Kind0,
        Kind1,
        Kind2,
        Kind3,
        Kind4,
        Kind5
    }

    public delegate void SenderEventHandler(object sender);
}
