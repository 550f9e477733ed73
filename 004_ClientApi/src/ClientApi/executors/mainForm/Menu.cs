using System;
using System.Reflection;

namespace ClientApi.executors.mainForm
{

    /// <summary>
    /// Type of main menu item
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum Menu
    {
        /// <summary>
        /// Empty menu
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        Empty,

        /// <summary>
        /// Menu of symbols
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        SymbolMenu,

        /// <summary>
        /// Actions menu
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        ActionMenu,

        /// <summary>
        /// Trading platform
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        Terminal,

        /// <summary>
        /// Tools
        /// </summary>

        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        Tools,

        /// <summary>
        /// More options menu
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        More,

        /// <summary>
        /// Today menu
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        Today,

        /// <summary>
        /// Balance menu
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        Balance,

        /// <summary>
        /// Account menu
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        Account,

        /// <summary>
        /// Help menu
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        Help,

        /// <summary>
        /// Settings
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        Settings,

        /// <summary>
        /// Trading ideas
        /// </summary>
        [Obfuscation(ApplyToMembers = false, Exclude = false)]
        TradingIdeas,
    }

}
