using System;

namespace App.Messaging
{
    /// <summary>
    /// What runtime the program runs on.
    /// </summary>
    internal static class Platform
    {
        public static bool IsMono()
        {
            return Type.GetType("Mono.Runtime") != null;
        }
    }
}
