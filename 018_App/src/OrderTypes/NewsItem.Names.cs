using System;

namespace OrderTypes
{
    /// <summary>
    /// The news entry read by the getters the news panel uses: its id, route (-1 when the route is not known,
    /// which the panel's "all feeds" filter lets through), time, address, headline and text (the body; the
    /// panel stores the summary it asks the vendor for there when the body is empty).
    /// </summary>
    public partial class NewsItem
    {

        public int GetRouteId() => RouteId ?? -1;

        // The news table row's names: the row id, the columns (received, source, subject, text, category,
        // priority, link; the message carries no symbol) and the repaint when the entry changes (Apply).
        public event EventHandler Updated;





        public string GetSymbol() => null;

    }
}
