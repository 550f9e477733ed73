/*
 * Declares an int-backed enum where Unspecified is 0, the default of any field of this type, and
 * Kind1 through Kind12 take 1 to 12.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace Codes
{
    internal enum FieldKind : int
    {
        Unspecified,
        Kind1,
        Kind2,
        Kind3,
        Kind4,
        Kind5,
        Kind6,
        Kind7,
        Kind8,
        Kind9,
        Kind10,
        Kind11,
        Kind12,
    }
}
