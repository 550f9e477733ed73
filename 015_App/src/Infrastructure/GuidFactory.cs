using System;

namespace Infrastructure
{
    /// <summary>Gives the ids that rows, cells, columns and panels keep for themselves.</summary>
    public static class GuidFactory
    {
        /// <summary>A new unique id as text (32 hex digits).</summary>
        public static string NewGuid()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
