using System;
using App.Portfolio;

namespace App.ModelCards
{
    /// <summary>
    /// The card of one portfolio model in the models list: the model it stands for (awqv) and what the card shows
    /// of it - its name, its description and the time of its last snapshot. Giving the card a newer model refreshes
    /// what it shows.
    /// </summary>
    public class CardModel : ModelInfo
    {
        private PortfolioSnapshot model;

        public CardModel(PortfolioSnapshot model)
        {
            awqv = model;
        }

        public PortfolioSnapshot awqv
        {
            get { return model; }
            set
            {
                model = value;
                Name = value?.Name;
                Description = value?.Currency;
                LastUpdate = value != null ? value.Timestamp : DateTime.MinValue;
            }
        }
    }
}
