/*
 * Whether a commission is an absolute amount (0) or a percent of volume (1).
 */
using System;

namespace com.TalnoNor.Trading.cache.Comissions
{
    [Serializable]
    public enum CommissionPaymentType
    {
        Absolute,
        VolumePercent
    }
}
