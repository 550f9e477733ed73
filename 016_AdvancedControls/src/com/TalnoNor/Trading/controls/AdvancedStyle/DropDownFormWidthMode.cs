/*
 * Defines two width choices for a drop-down form: combo box or content.
 */
using System.Reflection;


namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    [Obfuscation(ApplyToMembers=true, Exclude=true)]
    public enum DropDownFormWidthMode
    {
        ComboBoxWidth,
        ContentWidth
    }
}
