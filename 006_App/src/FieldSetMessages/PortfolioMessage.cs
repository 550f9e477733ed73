/*
 * Reads a field set of code 0x5f: a status byte widened to int, a nullable double from
 * FieldBeginProjectedBalance, and child groups of code 0x60 read as QuoteMessage, the code that
 * class is built with.
 */
namespace FieldSetMessages
{
    using FieldModel;
    using System;
    using System.Collections.Generic;

    internal class PortfolioMessage : FieldSet
    {
        public PortfolioMessage() : base(0x5f)
        {
        }

        public int StatusCode
        {
            get
            {
                return this.GetByte(this.Schema.Type);
            }
        }

        public double? OptionalQuantity
        {
            get
            {
                return this.GetNullableDouble(this.Schema.FieldBeginProjectedBalance);
            }
        }

        public List<QuoteMessage> Children
        {
            get
            {
                return this.GetGroups<QuoteMessage>(0x60);
            }
        }
    }
}
