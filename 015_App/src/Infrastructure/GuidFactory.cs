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

        /// <summary>The same new id (the name some controls ask for it by).</summary>
        public static string NewId()
        {
            return NewGuid();
        }

        public static string Create()
        {
            return NewGuid();
        }

        public static string GenerateUniqueCode()
        {
            return NewGuid();
        }

        public static string GenerateGuidString()
        {
            return NewGuid();
        }

        /// <summary>The id of a new window (the WPF message box's Guid): a new Guid's string, as NewGuid.</summary>
        public static string CreateGuid()
        {
            return NewGuid();
        }

        /// <summary>The same new id, as the chart objects' time-in-force control takes its own once (PopGuid).</summary>
        public static string PopGuid()
        {
            return NewGuid();
        }

        /// <summary>The same new id, as the IPO calendar takes its own.</summary>
        public static string GenerateTabGuid()
        {
            return NewGuid();
        }

        public static string __nd271244bfa04d6a51a496c79()
        {
            return NewGuid();
        }
    }
}
