/*
 * Describes a report request: an id and name, an optional page size, a period and flags, a filter
 * string and an options object. It also holds constants for page size, codes, timeout and record
 * limit.
 */
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;

namespace App.Messages
{
    public partial class ReportDefinition
    {
        /// <summary>
        /// The class does not apply these constants itself. PageSize stays null until set, whatever
        /// DefaultPageSize holds.
        /// </summary>
        public const int DefaultPageSize = 99;
        public const int CodeWarning = 149;
        public const int CodeError = 150;
        public const int DefaultTimeout = 600000;
        public const int MaxRecords = 2000;

        private int reportId;
        public int ReportId
        {
            get { return reportId; }
            set { reportId = value; }
        }

        private string reportName;
        public string ReportName
        {
            get { return reportName; }
            set { reportName = value; }
        }

        private int? pageSize;
        public int? PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        private DateRange period;
        public DateRange Period
        {
            get { return period; }
            set { period = value; }
        }

        private bool? isPublic;
        public bool? IsPublic
        {
            get { return isPublic; }
            set { isPublic = value; }
        }

        private bool? isScheduled;
        public bool? IsScheduled
        {
            get { return isScheduled; }
            set { isScheduled = value; }
        }

        private string filter;
        public string Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        /// <summary>
        /// Created with each instance, so Options is non-null unless a caller replaces it. Its own
        /// Range is separate from Period.
        /// </summary>
        public ReportOptions Options = new ReportOptions();

        public ReportDefinition(int reportId, string reportName)
        {
            ReportId = reportId;
            ReportName = reportName;
        }

        /// <summary>
        /// Leaves ReportId at 0 and ReportName null.
        /// </summary>
        public ReportDefinition()
        {

        }
    }
}
