using System.ComponentModel;
using System.Runtime.CompilerServices;
using com.TalnoNor.Trading.commons.cache.PortfolioManagement;

namespace PortfolioViews
{
    /// <summary>
    /// The model of one metric card of the portfolio metrics panel: which metric it shows and its value
    /// as the card's text. The card binds its value label to Value, so a change is announced.
    /// </summary>
    public class MetricCardModel : INotifyPropertyChanged
    {
        private PortfolioMetrics portfolioMetrics;
        private string value;

        public event PropertyChangedEventHandler PropertyChanged;

        public PortfolioMetrics PortfolioMetrics
        {
            get { return portfolioMetrics; }
            set
            {
                portfolioMetrics = value;
                OnPropertyChanged();
            }
        }

        public string Value
        {
            get { return value; }
            set
            {
                this.value = value;
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
