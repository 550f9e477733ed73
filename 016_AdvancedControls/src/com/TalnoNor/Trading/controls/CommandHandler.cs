/*
 * Six small enums of command names; their values start at 0 in declaration order, except in
 * DataSourceCommand, where all three names share one value.
 */
using System.Reflection;

namespace com.TalnoNor.Trading.controls
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum AccountsMenuCommand
    {
        Fill,
        Clear,
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum ChangeStateCommand
    {
        Account,
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum DataSourceCommand
    {
        FillInfo,
        // The data source panel's name of the same command (fill the caller's info buffers).
        GetInfoBufferInfo = FillInfo,
        /// <summary>
        /// A third alias for the value 0, so FillInfo, GetInfoBufferInfo and TEXT are
        /// indistinguishable at run time and cannot be separate switch cases.
        /// </summary>
        TEXT = FillInfo,
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum NewStatusBarCommand
    {
        EventLogAction,
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum QuickTableColumnCommand
    {
        SetFilter,
        Sort,
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum QuickTableCommand
    {
        ClickRow,
    }
}
