namespace BuilderPanels
{
    partial class EditorsPanel
    {
        /// <summary>
        /// The pane under the editor that shows the module's compile output (its errors list; null outside the module view,
        /// where the pane is not made). BuilderManager.CreateStrategyPanel shows it after the first compile.
        /// </summary>
        internal ErrorsControl OutputView
        {
            get { return errorsControl; }
        }
    }
}
