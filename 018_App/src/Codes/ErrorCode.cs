/*
 * Declares a byte-backed enum of forty-five members, Error0 through Error44, numbered
 * consecutively from 0 to 44 in declaration order, so each member's value equals its suffix.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;


namespace Codes
{
    internal enum ErrorCode : byte
    {
        Error0, Error1, Error2, Error3, Error4, Error5, Error6, Error7, Error8, Error9, Error10, Error11, Error12, Error13, Error14, Error15, Error16, Error17, Error18, Error19, Error20, Error21, Error22, Error23, Error24, Error25,
        Error26, Error27, Error28, Error29, Error30, Error31, Error32, Error33, Error34, Error35, Error36, Error37, Error38, Error39, Error40, Error41, Error42, Error43, Error44
    }
}
