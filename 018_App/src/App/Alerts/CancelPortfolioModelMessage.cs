/*
 * Names a portfolio model to cancel, with its revision, under the cancel-portfolio-model code set
 * at construction.
 */
namespace App.Alerts {
    public class CancelPortfolioModelMessage : com.TalnoNor.Trading.message.Message {
        /// <summary>
        /// This field is nullable, so an unset model id stays null rather than reading as 0.
        /// </summary>
        private int? modelId;
        private int revision;

        public CancelPortfolioModelMessage() {
            Code = CODE_SELVIFEN_CANCEL_PORTFOLIO_MODEL_MESSAGE;
        }

        public int? ModelId {
            get { return modelId; }
            set { modelId = value; }
        }

        public int Revision {
            get { return revision; }
            set { revision = value; }
        }
    }
}
