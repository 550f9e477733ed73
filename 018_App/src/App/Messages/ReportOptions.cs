/*
 * Holds display options for a report: a start date, a date range and text pieces such as title,
 * subtitle, header, footer, prefix, suffix, caption and footnote. Every field starts as null, and
 * the class does no checking or formatting, so readers must treat null as an absent part.
 */
using System;

namespace App.Messages
{
    public partial class ReportOptions
    {
        /// <summary>
        /// StartDate and Range are set independently, and nothing keeps StartDate equal to
        /// Range.Start.
        /// </summary>
        private DateTime? startDate;
        public DateTime? StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private string subtitle;
        public string Subtitle
        {
            get { return subtitle; }
            set { subtitle = value; }
        }

        private string header;
        public string Header
        {
            get { return header; }
            set { header = value; }
        }

        private string footer;
        public string Footer
        {
            get { return footer; }
            set { footer = value; }
        }

        private string prefix;
        public string Prefix
        {
            get { return prefix; }
            set { prefix = value; }
        }

        private string suffix;
        public string Suffix
        {
            get { return suffix; }
            set { suffix = value; }
        }

        private string caption;
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        private string footnote;
        public string Footnote
        {
            get { return footnote; }
            set { footnote = value; }
        }

        /// <summary>
        /// Holds a reference shared with whoever assigned it. DateRange has private setters, so its
        /// ends cannot be changed through this property.
        /// </summary>
        private DateRange range;
        public DateRange Range
        {
            get { return range; }
            set { range = value; }
        }
    }
}
