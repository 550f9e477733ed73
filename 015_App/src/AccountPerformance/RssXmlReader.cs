using System.IO;
using System.Xml;

namespace AccountPerformance
{
    /// <summary>
    /// The XML reader the RSS fetcher loads a downloaded feed with (SyndicationFeed.Load reads it):
    /// a text reader over the feed's stream.
    /// </summary>
    public class RssXmlReader : XmlTextReader
    {
        public RssXmlReader(Stream stream) : base(stream)
        {
        }
    }
}
