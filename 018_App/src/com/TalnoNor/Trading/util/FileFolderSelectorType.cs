/*
 * Picker kinds: open a file (0, the default), save a file (1), or choose a folder (2).
 */
using System.Reflection;

namespace com.TalnoNor.Trading.util
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum FileFolderSelectorType {
        FileOpen = 0,
        FileSave = 1,
        Folder = 2,
    }
}
