namespace AccountSelection
{
    partial class BasketGroupPanel
    {
        /// <summary>The panel's texts in the current language (RefreshTexts).</summary>
        public void Localize()
        {
            RefreshTexts();
        }
    }
}
