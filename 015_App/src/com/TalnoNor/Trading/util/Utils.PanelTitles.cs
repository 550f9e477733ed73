using AccountLookup;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// A panel's shown title for its id (the limit messages "error.Throtling.Count" / "error.Throtling.Rows" name
    /// the panel by it): the title of the panel's command in the menu and toolbar catalogue ("PANELS_" + id,
    /// RibbonCommand.TitleKey), translated; an id without a command there is shown as it is.
    /// </summary>
    public partial class Utils
    {
        public static string GetPanelTitle(string panelId)
        {
            RibbonCommand command;
            if (!string.IsNullOrEmpty(panelId) && RibbonCommand.commandsById.TryGetValue("PANELS_" + panelId, out command) && !string.IsNullOrEmpty(command.TitleKey))
            {
                return Charting.Localization2.Translate(command.TitleKey);
            }
            return panelId;
        }
    }
}
