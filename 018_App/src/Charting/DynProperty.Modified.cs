namespace Charting
{
    public partial class DynProperty
    {
        /// <summary>The value was set by the user (or an import on the user's behalf), not left at the type's default.</summary>
        public bool IsModified { get; set; }
    }
}
