/*
 * Tests for a substring under a chosen comparison; a null source yields false rather than
 * throwing.
 */
using System;

namespace Core.Extensions
{
    public static class StringExtensions
    {
        public static bool ContainsText(this string source, string toCheck, StringComparison comp) {
            return source?.IndexOf(toCheck, comp) >= 0;
        }
    }
}
