using System.Collections;

namespace DataSources
{
    public interface IDataSource
    {
        /// <summary>
        /// Non-generic ArrayList, so element types are unchecked and readers must cast each item.
        /// </summary>
        ArrayList Items { get; }

        event hv.SessionEventHandler StatusChanged;

        event hv.RouteEventHandler DataChanged;

        event hv.DataEventHandler Refreshed;
    }
}
