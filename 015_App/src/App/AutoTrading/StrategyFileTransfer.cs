using System.Windows.Forms;
using System.Xml;

namespace App.AutoTrading
{
    /// <summary>
    /// A strategy's settings, journal, trades and statistics written to a file (export) or read back into the strategy
    /// (import), in the form the trade manager saves its strategies in (CustomColumnFactory.SaveToXml / LoadFromXml).
    /// </summary>
    internal static class StrategyFileTransfer
    {
        private const string Filter = "Strategy (*.xml)|*.xml";

        public static void Run(Indicators.CustomColumnFactory strategy, bool isImport, string fileName)
        {
            if (strategy == null)
                return;
            if (isImport)
            {
                using (OpenFileDialog dialog = new OpenFileDialog { Filter = Filter, FileName = fileName + ".xml" })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;
                    XmlDocument document = new XmlDocument { XmlResolver = null };
                    document.Load(dialog.FileName);
                    Indicators.CustomColumnFactory.LoadFromXml(strategy, document.DocumentElement);
                    TradeHistory.TradeApplication.Instance.TradeManager.ChangeStrategy(strategy, global::Charting.ItemAction.Update, global::Charting.ChangeType.Parameters);
                }
                return;
            }
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = Filter, FileName = fileName + ".xml" })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                XmlDocument document = new XmlDocument();
                document.AppendChild(document.ImportNode(strategy.SaveToXml(), true));
                document.Save(dialog.FileName);
            }
        }
    }
}
