using System;

namespace App.Messages
{
    /// <summary>
    /// The report selector's names for a request's options: the account (the login the request sends,
    /// Title), the time it was made (StartDate), the report's from/to (the request's Period, which is what
    /// is sent as fromDate/toDate; kept in Range too), and the branding and account texts the selector adds
    /// (e-mail, company, phone, URL, company title, currency, owner), which the request holds as they are.
    /// </summary>
    public partial class ReportOptions
    {
        /// <summary>The request these options belong to (set when they are reached as its Parameters).</summary>
        internal ReportDefinition Request;

        public void SetRange(DateRange range)
        {
            Range = range;
            if (Request != null)
            {
                Request.Period = range;
            }
        }

        public string Email { get; private set; }
        public string Company { get; private set; }
        public string Phone { get; private set; }
        public string Url { get; private set; }
        public string CompanyTitle { get; private set; }
        public string Currency { get; private set; }
        public string Owner { get; private set; }

        public void SetEmail(string value) { Email = value; }
        public void SetCompany(string value) { Company = value; }
        public void SetPhone(string value) { Phone = value; }
        public void SetUrl(string value) { Url = value; }
        public void SetCompanyTitle(string value) { CompanyTitle = value; }
        public void SetCurrency(string value) { Currency = value; }
        public void SetOwner(string value) { Owner = value; }
    }
}
