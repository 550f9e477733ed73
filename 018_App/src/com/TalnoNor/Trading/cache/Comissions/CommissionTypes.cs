/*
 * Serializable commission kinds with implicit codes 0 (FillPerLot) to 12 (FillFaceValue);
 * declaration order fixes the numbers, so a new kind keeps older codes only if added last.
 */
using System;

namespace com.TalnoNor.Trading.cache.Comissions
{
    [Serializable]
    public enum CommissionTypes
    {
        FillPerLot,
        PerFill, 
        PerTrancaction,
        PerPhoneTrancaction,
        VAT,
        Volume,
        OrderVolume,
        VolumeWithMinPd,
        OrderPerLot,
        TotalFee,
        OptionExercise,
        CareOrder,
        FillFaceValue
    }
}
