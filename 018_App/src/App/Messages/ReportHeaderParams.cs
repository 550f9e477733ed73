using System;

namespace App.Messages
{
    /// <summary>
    /// What an exported report's header prints, read from its request's options as the report selector fills
    /// them: the company's name (Firm) and description (Report), then its e-mail (Disclaimer), phone (Clause)
    /// and URL (Additional) in the order the selector sets them, the time of the request (When), the account
    /// (For), its owner and currency, and the request's period. The panel clears the additional parameters of
    /// a request before it exports it (SetAdditionalParams(null)).
    /// </summary>
    public class ReportHeaderParams
    {
        private readonly ReportDefinition request;
        private AdditionalParams additionalParams;

        public ReportHeaderParams(ReportDefinition request)
        {
            this.request = request;
        }

        private ReportOptions Options => request.Parameters;

        public string Firm() => Options.CompanyTitle;

        public string Report() => Options.Company;

        public string Disclaimer() => Options.Email;

        public string Clause() => Options.Phone;

        public string Additional() => Options.Url;

        public DateTime? When() => Options.StartDate;

        public void When(DateTime time) { Options.StartDate = time; }

        public string For() => Options.Title;

        public string Owner() => Options.Owner;

        public string Currency() => Options.Currency;

        public DateRange Period() => request.Period ?? Options.Range;

        public void SetAdditionalParams(AdditionalParams value) { additionalParams = value; }
    }
}
