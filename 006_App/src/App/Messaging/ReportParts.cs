namespace App.Messaging
{
    /// <summary>
    /// The report service's collector's name for the last part of a report answer.
    /// </summary>
    internal static class ReportParts
    {
        /// <summary>True for the part that ends the answer (no more parts follow).</summary>
        internal static bool isOk(this FinalizableMessage part)
        {
            return part.IsComplete;
        }
    }
}
