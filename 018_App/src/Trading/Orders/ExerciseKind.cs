/*
 * Eleven exercise kinds with no explicit numbers, so they run from 0 to 10 in declaration order.
 */
namespace Trading.Orders
{
    public enum ExerciseKind
    {
        ExerciseKindValue0,

        ExerciseKindValue1,

        ExerciseKindValue2,

        ExerciseKindValue3,

        ExerciseKindValue4,

        ExerciseKindValue5,

        ExerciseKindValue6,

        ExerciseKindValue7,

        ExerciseKindValue8,

        ExerciseKindValue9,

        ExerciseKindValue10
    }
}
