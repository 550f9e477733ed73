/*
 * Carries one or two price offsets; the one-argument constructor leaves SecondOffset at zero.
 */
namespace App.Trading.Ui {

    public class PriceOffsets
    {
        public double FirstOffset;
        public double SecondOffset;

        public PriceOffsets(double firstOffset)
        {
            FirstOffset = firstOffset;
        }

        public PriceOffsets(double firstOffset, double secondOffset)
            : this(firstOffset)
        {
            SecondOffset = secondOffset;
        }
    }
}
