using System.Collections.Generic;

namespace Actions
{
    /// <summary>The commands of the main window's catalogue by id (RibbonCommand.commandsById) under the name the panel check reads.</summary>
    internal static class RibbonCommandNames
    {
        extension(AccountLookup.RibbonCommand)
        {
            public static IReadOnlyDictionary<string, AccountLookup.RibbonCommand> ItemsById => AccountLookup.RibbonCommand.commandsById;
        }
    }
}
