using App.Pricing;
using Xunit;

namespace Tests.Core018
{
    public class OptionPricingTests
    {
        /// <summary>
        /// The option model prices a one-year at-the-money call and put (spot 100, strike 100,
        /// rate 5%, volatility 20%: 10.4506 and 5.5735 by the Black-Scholes formula), and the
        /// volatility implied by the call's price is the 20% it was priced with.
        /// </summary>
        [Fact]
        public void PricesCallAndPutAndFindsTheVolatilityBackFromThePrice()
        {
            OptionPricingModel model = OptionPricingModel.Create(PricingModelKind.BlackScholes);

            double call = model.TheoreticalPrice(true, 0, 100, 100, 365, 0.2, 0.05);
            double put = model.TheoreticalPrice(false, 0, 100, 100, 365, 0.2, 0.05);
            Assert.Equal(10.45058, call, 3);
            Assert.Equal(5.57353, put, 3);

            Assert.Equal(0.2, model.ImpliedVolatility(true, 0, 100, 100, 365, call, 0.05), 4);
            // an expired option has no volatility to find
            Assert.Equal(0, model.ImpliedVolatility(true, 365, 100, 100, 365, call, 0.05));
        }

        /// <summary>
        /// Greeks of the same call: delta N(d1) = 0.6368, gamma 0.01876, vega per volatility point
        /// 0.3752.
        /// </summary>
        [Fact]
        public void GreeksOfAnAtTheMoneyCall()
        {
            OptionPricingModel model = OptionPricingModel.Create(PricingModelKind.BlackScholes);

            Assert.Equal(0.6368, model.Delta(true, 0, 100, 100, 365, 0.2, 0.05), 4);
            Assert.Equal(0.6368 - 1, model.Delta(false, 0, 100, 100, 365, 0.2, 0.05), 4);
            Assert.Equal(0.01876, model.Gamma(0, 100, 100, 365, 0.2, 0.05), 5);
            Assert.Equal(0.3752, model.Vega(0, 100, 100, 365, 0.2, 0.05), 4);
        }
    }
}
