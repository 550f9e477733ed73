namespace AccountLookup
{
    partial class AdvancedLookup<T>
    {
        /// <summary>
        /// The lookup's own texts are the not-found hint's: shown again in the current language when
        /// the typed text still matches no entry.
        /// </summary>
        public virtual void Localize()
        {
            OnTextContainInItemsCanChange();
        }
    }
}
