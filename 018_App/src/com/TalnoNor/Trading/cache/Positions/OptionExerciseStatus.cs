/*
 * Exercise states of an option position; Empty is -1, so 0, the default, is PendingExercise.
 */
namespace com.TalnoNor.Trading.cache.Positions
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum OptionExerciseStatus
    {
        Empty = -1,
        PendingExercise = 0,
        Exercised = 1,
        Cancelled = 2
    }
}
