/*
 * Window states coded Normal 0, Minimized 1 and Maximized 2, Normal being the default.
 */
namespace com.TalnoNor.Trading.controls.element
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum FormWindowStateHelper
    {
        Normal = 0,
        Minimized = 1,
        Maximized = 2
    }
}
