/*
 * Groups three unsigned 32-bit public fields in a value type, so assignment copies all three.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace Codes
{
    internal struct Triplet
    {
        public UInt32 First;
        public UInt32 Second;
        public UInt32 Third;
    }
}
