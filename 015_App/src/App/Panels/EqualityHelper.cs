namespace App.Panels
{
    /// <summary>Compares what a panel shows with an item handed to it.</summary>
    internal static class EqualityHelper
    {
        /// <summary>The two are the same item (by the item's own Equals); two nulls are equal.</summary>
        internal static bool AreEqual(object shown, object other)
        {
            return shown == null ? other == null : shown.Equals(other);
        }
    }
}
