/*
 * Three small enums with implicit or explicit values from zero: ReplyKind 0 to 2, RecordKind 0 to
 * 2 and PhaseKind 0 to 3.
 */
namespace Codes
{
    public enum ReplyKind
    {
        ReplyKindValue0 = 0,

        ReplyKindValue1 = 1,

        ReplyKindValue2 = 2
    }

    public enum RecordKind
    {
        RecordKindValue0,
        RecordKindValue1,
        RecordKindValue2
    }

    public enum PhaseKind
    {
        PhaseKindValue0,

        PhaseKindValue1,

        PhaseKindValue2,

        PhaseKindValue3
    }
}
