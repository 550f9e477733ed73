using System;

namespace com.TalnoNor.Trading.cache.Comissions
{
    public class CommissionPlan
    {
    }
}
