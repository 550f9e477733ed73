/*
 * Lets a component report its header button flags through the read-only FullMode property.
 */
namespace com.TalnoNor.Trading.commons.external
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    interface IFullModeComponent
    {
        App.Panels.HeaderButtonFlags FullMode { get; }
    }
}
