using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.ServiceModel.Syndication;
using System.Xml;

namespace AccountPerformance
{
    /// <summary>
    /// This class represents a class that is used as a separate thread to fetch RSS data from external sources.
    /// </summary>
    public class RssFetcher
    {
        public delegate void FeedsCallback(List<KeyValuePair<string, List<SyndicationItem>>> feeds);

        private List<KeyValuePair<string, string>> rssInfo;
        private FeedsCallback callback;
        /// <summary>
        /// Both flags are volatile because one thread writes them and another reads them.
        /// </summary>
        private volatile bool cancelled = false;
        private volatile bool running = false;

        /// <summary>
        /// This member returns true if the thread is currently running and did not finish its job yet.
        /// </summary>
        public bool IsRunning
        {
            get { return running; }
        }

        /// <summary>
        /// This is the constructor of RssFetcher. It takes the information about which RSS feeds should be considered and
        /// searches them for data to be displayed.
        /// </summary>
        /// <param name="rssInfoToFetch">This is the data that is needed for the thread to start.The Key part of each pair has the user-friendly RSS URL that
        /// will be shown on a popup. The Value part of each pair has the raw RSS URL.This data will be used to download the required information.</param>
        /// <param name="callback">This callback receives the fetched feeds.</param>
        public RssFetcher(List<KeyValuePair<string, string>> rssInfoToFetch, FeedsCallback callback)
        {
            rssInfo = rssInfoToFetch;
            this.callback = callback;
            ThreadPool.QueueUserWorkItem(delegate
            {
                // running is set only once the pool thread picks up the work, so IsRunning can
                // still read false right after the constructor returns.
                running = true;
                Func();
                running = false;
            });
        }

        /// <summary>
        /// This function reads the defined RSSs, parses the data into a list of SyndicationItems and raises an event to return the information to the 
        /// main thread.
        /// </summary>
        private void Func()
        {
            if(rssInfo == null ||  rssInfo.Count == 0)
            {
                // Null or empty input reaches the callback as null, not as an empty list.
                Action(null);
                return;
            }

            List<KeyValuePair<string, List<SyndicationItem>>> result = new List<KeyValuePair<string, List<SyndicationItem>>>();

            foreach(KeyValuePair<string, string> kvp in rssInfo)
            {
                // Cancelling between feeds ends the work without calling the callback, but running
                // is still reset afterwards.
                if (cancelled)
                    return;

                List<SyndicationItem> items = new List<SyndicationItem>();
                try
                {
                    using(Stream stream = getRSSStream(kvp.Value))
                    {
                        using (XmlTextReader reader = new RssXmlReader(stream))
                        {
                            // With no resolver, external DTDs and entities in the downloaded XML
                            // are not fetched.
                            reader.XmlResolver = null;

                            SyndicationFeed feed = SyndicationFeed.Load(reader);
                            foreach(var n in feed.Items)
                            {
                                // Each item is tagged with its feed so receivers can tell which
                                // source it came from.
                                n.SourceFeed = feed;
                            }
                            items.AddRange(feed.Items);
                            // A feed is added only after it loads fully, so a failed feed is left
                            // out and the result keeps the input order of the feeds that
                            // succeeded.
                            result.Add(new KeyValuePair<string, List<SyndicationItem>>(kvp.Key, items));
                        }
                    }
                }catch(Exception e)
                {

                    com.TalnoNor.Trading.util.Utils.LogException(e);
                }
            }
            Action(result);
        }

        /// <summary>
        /// Raises an event and returns results to the main thread.
        /// </summary>
        private void Action(List<KeyValuePair<string, List<SyndicationItem>>> feeds)
        {
            // Cancel is checked again here, so a Cancel during the last feed still suppresses the
            // callback. The callback runs on the pool thread, not the caller's thread.
            if (callback != null && !cancelled)
                callback(feeds);
        }

        /// <summary>
        /// Downloads the RSS data from the provided URL.
        /// </summary>
        private static Stream getRSSStream(string url)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            // The empty proxy makes the request go direct and skip the system proxy settings.
            webRequest.Proxy = GlobalProxySelection.GetEmptyWebProxy();
            webRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1)";
            // The caller's using block disposes the returned stream.
            return webRequest.GetResponse().GetResponseStream();
        }

        /// <summary>
        /// This function interrupts the thread by setting a special flag.
        /// </summary>
        public void Cancel()
        {
            cancelled = true;
        }
    }
}
