/*
 * Settable record of six renderer strings with a single behaviour: copying every value from
 * another instance.
 */
namespace App.Trading.MultiInstruments
{
    public class DataSourceRendererInfo
    {
        private string mRendererName;
        public string RendererName
        {
            get { return mRendererName; }
            set { mRendererName = value; }
        }

        private string mRendererType;
        public string RendererType
        {
            get { return mRendererType; }
            set { mRendererType = value; }
        }

        private string mRendererText;
        public string RendererText
        {
            get { return mRendererText; }
            set { mRendererText = value; }
        }

        private string mRendererColor;
        public string RendererColor
        {
            get { return mRendererColor; }
            set { mRendererColor = value; }
        }

        private string mRendererFormat;
        public string RendererFormat
        {
            get { return mRendererFormat; }
            set { mRendererFormat = value; }
        }

        private string mRendererNote;
        public string RendererNote
        {
            get { return mRendererNote; }
            set { mRendererNote = value; }
        }

        /// <summary>
        /// Overwrites all six properties with the source's values, including nulls; the source must
        /// not be null.
        /// </summary>
        internal void CopyFrom(DataSourceRendererInfo dataSourceRendererInfo)
        {
            this.RendererName = dataSourceRendererInfo.RendererName;
            this.RendererType = dataSourceRendererInfo.RendererType;
            this.RendererText = dataSourceRendererInfo.RendererText;
            this.RendererColor = dataSourceRendererInfo.RendererColor;
            this.RendererFormat = dataSourceRendererInfo.RendererFormat;
            this.RendererNote = dataSourceRendererInfo.RendererNote;
        }
    }
}
