/*
 * Contract of an alert action: run it, switch it on or off, keep its XML settings, and clone it
 * for another alert.
 */
using com.TalnoNor.Trading.cache;
using System.Xml;
using LorbeVik.Cache.Instruments;

namespace Alerts
{
    public interface IAlertAction : Charting.ActionBase
    {
        void Run();

        bool Enabled { get; set; }

        XmlElement XmlSettings { get; set; }

        object Clone(IAlertItem alert);
    }
}
