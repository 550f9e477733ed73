/*
 * Six choices, valued 0 to 5 in order: apply or remove SL or TP, Customize, None.
 */
namespace com.TalnoNor.Trading.controls.element
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum SLTPType
    {
        SLApply,
        TPApply,
        SLRemove,
        TPRemove,
        Customize,
        None,
    }
}
