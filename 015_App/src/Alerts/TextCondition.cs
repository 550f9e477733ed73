/*
 * Defines a text condition whose value is stored in lowercase and whose operation defaults to
 * Equal. FilterAlert reads its string as the filter text.
 */
using System;
using System.Collections.Concurrent;
using com.TalnoNor.Trading.util;
using Calendar;

#nullable disable

namespace Alerts
{
    public class TextCondition : Condition
    {
        public TextCondition(string Value)
        {
            // A null value throws here.
            this.GetValue().StringValue = Value.ToLower();
            this.Operation = ConditionType.Equal;
        }

        public TextCondition()
        {
            this.GetValue().StringValue = "";
            this.Operation = ConditionType.Equal;
        }

        public override object Clone()
        {
            // The constructor lowercases the stored value again and sets Equal, so the operation
            // is copied afterwards to keep it.
            return new TextCondition(this.GetValue().StringValue)
            {
                Link = this.Link,
                Operation = this.Operation
            };
        }
    }
}
