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

        public string Email { get; set; }
        public string Company { get; set; }
        public string Phone { get; set; }
        public string Url { get; set; }
        public string CompanyTitle { get; set; }
        public string Currency { get; set; }
        public string Owner { get; set; }
    }
}
