/*
 * Holds two decimal values, First and Second, behind plain get and set properties, with no checks
 * on them or link between them.
 */
namespace Charting
{
    public class DecimalPair
    {
        private decimal first;
        private decimal second;

        public decimal First
        {
            get => this.first;
            set => this.first = value;
        }

        public decimal Second
        {
            get => this.second;
            set => this.second = value;
        }
    }
}
