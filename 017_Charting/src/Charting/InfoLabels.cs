namespace Charting
{
    /// <summary>
    /// The captions of the data-source box: the row titles (price, size, venue) and the column
    /// titles (bid, last, ask), set when the box is localized; a copy can be taken of them.
    /// </summary>
    public class InfoLabels
    {
        private string priceText = string.Empty;
        private string sizeText = string.Empty;
        private string venueText = string.Empty;
        private string lastText = string.Empty;
        private string bidText = string.Empty;
        private string askText = string.Empty;

        public string GetPriceText() { return priceText; }
        public void SetPriceText(string text) { priceText = text; }
        public string GetSizeText() { return sizeText; }
        public void SetSizeText(string text) { sizeText = text; }
        public string GetVenueText() { return venueText; }
        public void SetVenueText(string text) { venueText = text; }
        public string GetLastText() { return lastText; }
        public void SetLastText(string text) { lastText = text; }
        public string GetBidText() { return bidText; }
        public void SetBidText(string text) { bidText = text; }
        public string GetAskText() { return askText; }
        public void SetAskText(string text) { askText = text; }

        /// <summary>Takes the captions of another box.</summary>
        public void GetCopyFrom(InfoLabels from)
        {
            if (from == null)
                return;
            priceText = from.priceText;
            sizeText = from.sizeText;
            venueText = from.venueText;
            lastText = from.lastText;
            bidText = from.bidText;
            askText = from.askText;
        }
    }
}
