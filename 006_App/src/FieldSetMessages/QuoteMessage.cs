/*
 * Field set of code 0x60, the group code PortfolioMessage reads its children as; each property
 * reads and writes one schema field, SmallCount over FieldOperationType2 and Price over Amount.
 */
namespace FieldSetMessages
{
    using FieldModel;

    internal class QuoteMessage : FieldSet
    {
        public QuoteMessage() : base(0x60)
        {
        }

        public short SmallCount
        {
            get
            {
                return GetShort(Schema.FieldOperationType2);
            }
            set
            {
                SetShort(Schema.FieldOperationType2, value);
            }
        }

        public double Price
        {
            get
            {
                return GetDouble(Schema.Amount);
            }
            set
            {
                SetDouble(Schema.Amount, value);
            }
        }
    }
}
