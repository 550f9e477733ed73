namespace AppPaths
{
    public static partial class PlacementInfo
    {
        /// <summary>
        /// The caption of an error message box (the program's general error title, "general.MessageBox.error"),
        /// as the back tester titles its error messages.
        /// </summary>
        public static string ErrorCaption()
        {
            return Charting.Localization2.Translate(global::App.Localization.LocalizationKeys.GeneralMessageBoxError);
        }

        /// <summary>
        /// The caption of a warning message box (the builder's warning title, "builder.mainform.Warning"), as the back
        /// tester titles the optimizer's refusals.
        /// </summary>
        public static string WarningCaption()
        {
            return Charting.Localization2.Translate("builder.mainform.Warning");
        }
    }
}
