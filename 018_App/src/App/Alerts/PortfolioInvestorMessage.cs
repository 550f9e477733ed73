/*
 * Describes one investor in a portfolio system, by id, account state and name, under the portfolio
 * investor code.
 */
namespace App.Alerts {
    public class PortfolioInvestorMessage : com.TalnoNor.Trading.message.Message {
        private int investorId;
        private AccountStatus investor;
        private string name;
        /// <summary>
        /// Status is a plain int, separate from the AccountStatus held in Investor; this class
        /// gives its values no meaning.
        /// </summary>
        private int status;

        public PortfolioInvestorMessage() {
            Code = CODE_SELVIFEN_PORTFOLIO_INVESTOR_MESSAGE;
        }

        public int InvestorId {
            get { return investorId; }
            set { investorId = value; }
        }

        public AccountStatus Investor {
            get { return investor; }
            set { investor = value; }
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public int Status {
            get { return status; }
            set { status = value; }
        }
    }
}
