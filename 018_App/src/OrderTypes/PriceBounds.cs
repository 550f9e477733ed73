/*
 * Holds a decimal low and high price pair with no ordering enforced.
 */
namespace OrderTypes
{
    public class PriceBounds
    {
        #region

        public decimal Low;
        public decimal High;
        #endregion
       
    }
}
