/*
 * Declares a byte-backed enum in which each member's value equals its numeric suffix; the explicit
 * assignments skip values, so 23, 26, 34 to 63 and other gaps have no member.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace Codes
{
    internal enum TokenKind : byte
    {
        Token0, Token1, Token2, Token3, Token4, Token5, Token6, Token7, Token8, Token9, Token10, Token11, Token12, Token13, Token14, Token15, Token16, Token17, Token18, Token19, Token20, Token21, Token22, Token24 = 24, Token25, Token27 = 27, Token28, Token29, Token30, Token31, Token32, Token33,
        Token64 = 64, Token65 = 65, Token69 = 69,
        /// <summary>
        /// Token81 gets 81 implicitly by following Token80, while Token85 needs its explicit value
        /// to jump past 82 to 84.
        /// </summary>
        Token80 = 80, Token81, Token85 = 85
    }
}
