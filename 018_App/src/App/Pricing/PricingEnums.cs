/*
 * Two enums, each with exactly two members valued 0 and 1.
 */
namespace App.Pricing {
    public enum SwitchState {
        Off = 0,
        On = 1
    }

    public enum ChoiceKind {
        Choice0 = 0,
        Choice1 = 1
    }
}
