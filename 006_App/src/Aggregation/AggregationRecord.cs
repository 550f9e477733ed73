/*
 * A read-only aggregated record built on a field set. Both constructors pass 122 to the base
 * constructor, and one of them also passes a FieldSetWriter. Each property passes a different ega
 * constant to an inherited method and returns the result, and the first two cast it to
 * AggregationType or AggregationPeriod.
 */
using __n8ce0b721cd7a7867d495e09e;
using Messaging2;

namespace Aggregation
{
    class AggregationRecord : a.FieldSet, IAggregatedRecord
    {
        public AggregationRecord() : base(122)
        {
        }

        public AggregationRecord(FieldSetWriter buffer) : base(122, buffer)
        {
        }

        public AggregationType AggregatedType
        {
            get
            {
                // The cast accepts any number, including one that is not a defined AggregationType
                // member.
                return (AggregationType) ehz(ega.dun);
            }
        }

        public AggregationPeriod AggregatedPeriod
        {
            get
            {
                return (AggregationPeriod) ehz(ega.duo);
            }
        }

        public int AggregatedValue
        {
            get
            {
                return ehq(ega.dup);
            }
        }
    }
}
