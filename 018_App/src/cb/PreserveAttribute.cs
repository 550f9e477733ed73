using System;

namespace cb
{
    /// <summary>
    /// Marks a member that is reached only indirectly (by name), so that it is kept as it is.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}
