/*
 * File categories: ftOthers is 0 and the default, then sounds 1 and zip 2.
 */
using System.Reflection;

namespace com.TalnoNor.Trading.util
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum FileTypesClassifier
    {
        ftOthers = 0,
        ftSounds = 1,
        ftZip = 2
    }
}
