/*
 * Button variants; Disable, Focus and Error reuse Primary, Secondary and Ghost's values.
 */
namespace AdvancedControls
{
    public enum ButtonVariant
    {
        Default,

        Primary,

        Secondary,

        Ghost,

        // AdvancedNumericWithButton's visual states.
        Normal = Default,

        Disable,

        Focus,

        Error
	}
}
