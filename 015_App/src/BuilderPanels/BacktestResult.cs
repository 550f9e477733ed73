/*
 * Keeps one back-test or optimization result and writes it to, or reads it back from, an XML
 * report file. A result is built either from a finished strategy run, which copies the run's
 * messages and positions, clones its report and packs its statistics into a 41-slot table row, or
 * from a file path, which reads only the header data unless a full read is asked for. Save writes
 * the file and then drops the heavy lists and the report, so a saved result stays light until
 * IsFullyLoaded is set to true. LoadAllResults scans the grid-search and walk-forward folders and
 * hands the light results to a callback.
 */
namespace BuilderPanels;
using PropertyHelper = Indicators.ScriptIndicator;
// The performance items the results are made from (the global alias's type, named here so that a type of the same
// name in an imported namespace does not take its place).
using IAccountPerformItems = global::Performance.IAccountPerformItems;
using ExecutionMode = ProjectModel.WatchKind;
using TradeLogicOneExtended = Indicators.ScriptMessage;
using OrderBookMessageEventHandler = Indicators.OrderBookEventHandler;
using ClosedPositionEventHandler = Indicators.ClosedPositionEventHandler;
using TradeMessageEventHandler = Indicators.TradeMessageEventHandler;
using PrintEventHandler = Indicators.PrintEventHandler;

using Resources;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Routes;
using __n0908984526987eec96e00687;
using Instruments2;
using Core2;
using Parties;
using __n9cbba522fc65a24d3e329c43;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using RssManagement;
using com.TalnoNor.Trading.util;

public partial class BacktestResult : Indicators.IScriptRuntime
{
    /// <summary>
    /// Set to true by LoadAllResults before it scans the folders.
    /// </summary>
    private static bool resultsLoaded;

    /// <summary>
    /// Shared across all instances and appended to each built file name, so two results built from
    /// the same script within one tenth of a second still get different names.
    /// </summary>
    private static int fileCounter;

    private FilePerformanceType filePerformanceType;

    /// <summary>
    /// Restored on load from the header's "symbol" attribute through
    /// InstrumentDescription.Deserialize.
    /// </summary>
    private InstrumentDescription instrumentDescription;

    /// <summary>
    /// Inner XML of the file's first "indicators" element; WriteXmlContent copies it back unchanged
    /// when the result is saved again.
    /// </summary>
    private XmlElement indicatorsElement;

    private int period;

    private int quotesProcessed;

    private int quotesIncomed;

    private int barsProcessed;

    /// <summary>
    /// Selects which "header" element LoadFromFile reads. In the element-based format it also
    /// selects which "parameters" element is read.
    /// </summary>
    private int headerIndex;

    private string fileName;

    /// <summary>
    /// When this is non-null, WriteXmlContent saves the document here instead of to fileName.
    /// </summary>
    private string saveFileName;

    private string moduleFileName;

    private double target;

    private DateTime createdTime;

    /// <summary>
    /// TimeSpan.MinValue until the strategy constructor sets it; its tick count goes into slot 32.
    /// </summary>
    private TimeSpan optimizingTime = TimeSpan.MinValue;

    private string optimizationIndex;

    /// <summary>
    /// Holds the strategy inputs in their original order. It can hold doubles, ints, booleans, enum
    /// values and nulls, and GetParameterValue counts only the numeric ones.
    /// </summary>
    private ArrayList parameters;

    private bool isFullyLoaded;

    /// <summary>
    /// One boxed value per optimizer column. FillTableData and LoadFromFile always replace it with
    /// a new 41-slot list, so the index checks below hold after either has run.
    /// </summary>
    private ArrayList tableData = new ArrayList();

    private string accountName = "";

    private StatisticReport report;

    private List<TradeLogicOneExtended> printMessages = new List<TradeLogicOneExtended>();

    private List<TradeMessage> tradeMessages = new List<TradeMessage>();

    private List<ClosedPosition> closedPositions = new List<ClosedPosition>();

    private List<OrderHistory> orderBookMessages = new List<OrderHistory>();

    private object optimizationResult;

    public void SetWalkForwardData(DateTime start, DateTime end, double robust, RunMode walkForwardResultType)
    {
        // Slots 34 to 37 belong to walk-forward runs. FillTableData leaves them at zero, and this
        // call fills them with the run kind, the start and end ticks and the robustness value; a
        // shorter table is left unchanged.
        if (this.tableData != null && this.tableData.Count > 37)
        {
            this.tableData[34] = (int)walkForwardResultType;
            this.tableData[35] = start.Ticks;
            this.tableData[36] = end.Ticks;
            this.tableData[37] = robust;
        }
    }

    public RunMode WalkForwardResultType
    {
        get
        {
            // Returns the default RunMode unless slot 34 holds a boxed int. A double in that slot
            // therefore also reads as the default.
            if (this.tableData != null && this.tableData.Count > 37 && this.tableData[34] is int)
            {
                return (RunMode)(int)this.tableData[34];
            }
            return default(RunMode);
        }
    }

    public InstrumentDescription InstrumentDescription
    {
        get
        {
            return this.instrumentDescription;
        }
        set
        {
            this.instrumentDescription = value;
        }
    }

    public int Period
    {
        get
        {
            return this.period;
        }
        set
        {
            this.period = value;
        }
    }

    public int QuotesProcessed
    {
        get
        {
            return this.quotesProcessed;
        }
        set
        {
            this.quotesProcessed = value;
        }
    }

    public int QuotesIncomed
    {
        get
        {
            return this.quotesIncomed;
        }
    }

    public int BarsProcessed
    {
        get
        {
            return this.barsProcessed;
        }
        set
        {
            this.barsProcessed = value;
        }
    }

    /// <summary>
    /// The signature matches WaitCallback, so this can run on a worker thread. The finished list
    /// reaches the caller only when obj is itself a WaitCallback; any other obj makes the scan run
    /// without returning anything.
    /// </summary>
    public static void LoadAllResults(object obj)
    {
        ProjectPaths.EnsureDirectory(ProjectPaths.GetReportsFolder());
        BacktestResult.resultsLoaded = true;
        ProjectPaths.EnsureDirectory(ProjectPaths.OptimizationFolder);
        ProjectPaths.EnsureDirectory(ProjectPaths.WalkForwardingFolder);
        List<BacktestResult> list = new List<BacktestResult>();
        try
        {
            string[] files = Directory.GetFiles(ProjectPaths.OptimizationFolder);
            for (int i = 0; i < files.Length; i++)
            {
                try
                {
                    // Reads the header data only, from header 0. LoadFromFile swallows its own
                    // errors, so a file it cannot parse still adds a result holding whatever
                    // fields were read before the failure.
                    BacktestResult result = new BacktestResult(files[i], false, 0);
                    list.Add(result);
                }
                catch
                {
                }
            }
        }
        catch
        {
        }
        // Walk-forward results are added after grid-search results, so the list keeps that order.
        // A folder that cannot be listed adds nothing and does not stop the other scan.
        try
        {
            string[] files2 = Directory.GetFiles(ProjectPaths.WalkForwardingFolder);
            for (int j = 0; j < files2.Length; j++)
            {
                try
                {
                    BacktestResult result2 = new BacktestResult(files2[j], false, 0);
                    list.Add(result2);
                }
                catch
                {
                }
            }
        }
        catch
        {
        }
        if (obj is WaitCallback)
        {
            ((WaitCallback)obj)(list);
        }
    }

    /// <summary>
    /// The index counts only numeric parameters (double, int or enum); booleans and nulls are
    /// skipped. For example, with [1.5, true, 3, null], index 0 gives 1.5, index 1 gives 3.0, and
    /// index 2 matches nothing, so 0.0 is returned. An out-of-range index also gives 0.0.
    /// </summary>
    public double GetParameterValue(int index)
    {
        int num = 0;
        for (int i = 0; i < this.parameters.Count; i++)
        {
            if (this.parameters[i] is double)
            {
                if (num == index)
                {
                    return (double)this.parameters[i];
                }
                num++;
            }
            else if (this.parameters[i] is int)
            {
                if (num == index)
                {
                    return (int)this.parameters[i];
                }
                num++;
            }
            else if (this.parameters[i] != null && this.parameters[i].GetType().IsEnum)
            {
                if (num == index)
                {
                    // An enum value is returned as its integer value.
                    return (int)this.parameters[i];
                }
                num++;
            }
        }
        return 0.0;
    }

    /// <summary>
    /// strat must also be a ScriptIndicator, because the instrument and period are read through
    /// that cast. The collections are copied through ToArray, so later changes to the strategy's
    /// own lists do not reach this result. With serialize set, Save runs at the end and drops the
    /// copied lists and report straight away.
    /// </summary>
    public BacktestResult(IAccountPerformItems strat, string moduleFileName, double target, int rowIndex, TimeSpan OptimizingTime, string optIndex, ArrayList parameters, bool walkForwarding, BacktestResult.StorageLocation mode, bool serialize)
    {
        this.instrumentDescription = ((PropertyHelper)strat).InstrumentDescription;
        // The property setter also resolves the account in the tester route's cache.
        this.AccountName = strat.GetAccountName();
        this.period = ((PropertyHelper)strat).Period;
        this.quotesProcessed = strat.QuotesProcessed;
        this.quotesIncomed = strat.QuotesIncomed;
        this.barsProcessed = strat.BarsProcessed;
        this.moduleFileName = moduleFileName;
        this.target = target;
        // createdTime, optimizingTime and optimizationIndex must be set before FillTableData runs,
        // because it copies them into slots 1, 32 and 33.
        this.createdTime = Utils.ServerTime;
        this.optimizingTime = OptimizingTime;
        this.optimizationIndex = optIndex;
        // Copied, so later changes to the caller's parameter list do not change this result.
        this.parameters = new ArrayList(parameters);
        this.printMessages = new List<TradeLogicOneExtended>(strat.PrintMessages.ToArray());
        this.tradeMessages = new List<TradeMessage>(strat.TradeMessages.ToArray());
        this.closedPositions = new List<ClosedPosition>(strat.ClosedPositions.ToArray());
        this.orderBookMessages = new List<OrderHistory>(strat.OrderBookMessages.ToArray());
        this.report = strat.Report.Clone();
        this.filePerformanceType = (walkForwarding ? FilePerformanceType.WalkForward : FilePerformanceType.GridSearch);
        this.FillTableData(rowIndex, strat.Report);
        // The file name comes from the script file name, the server time and the shared counter.
        // It is set last, after the table is filled.
        this.fileName = BacktestResult.BuildFilePath(strat.GetScriptPath(), mode);
        if (serialize)
        {
            this.Save();
        }
    }

    /// <summary>
    /// Setting true re-reads the whole file, which also overwrites the header fields and the table
    /// from disk. Setting false clears only the trades, order history and closed positions; the
    /// journal and the report stay.
    /// </summary>
    public bool IsFullyLoaded
    {
        get
        {
            return this.isFullyLoaded;
        }
        set
        {
            this.isFullyLoaded = value;
            if (this.isFullyLoaded)
            {
                this.LoadFromFile(true);
                return;
            }
            this.tradeMessages = new List<TradeMessage>();
            this.orderBookMessages = new List<OrderHistory>();
            this.closedPositions = new List<ClosedPosition>();
        }
    }

    /// <summary>
    /// index selects which "header" element of the file is read. With readAllData false, the
    /// journal, trades, positions, order book and report keep their initial empty or null values.
    /// </summary>
    public BacktestResult(string fileName, bool readAllData = false, int index = 0)
    {
        this.fileName = fileName;
        this.headerIndex = index;
        this.LoadFromFile(readAllData);
    }

    /// <summary>
    /// Does nothing when no file name is set or the file is missing, and any delete error is
    /// ignored. The result's in-memory data stays untouched.
    /// </summary>
    public void DeleteFile()
    {
        try
        {
            if (!string.IsNullOrEmpty(this.fileName) && File.Exists(this.fileName))
            {
                File.Delete(this.fileName);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Slot order has to match the column order OptimizationRow.GetDataType expects, because the
    /// loader picks each slot's type by its position.
    /// </summary>
    private void FillTableData(int rowIndex, StatisticReport FReport)
    {
        this.tableData = new ArrayList(new object[41]);
        this.tableData[0] = rowIndex;
        this.tableData[1] = this.createdTime.Ticks;
        this.tableData[2] = this.target;
        this.tableData[3] = ((Indicators.IScriptRuntime)FReport.Strategy).BarsProcessed;
        this.tableData[4] = FReport.InitialBalance;
        // Final balance is the initial balance plus the total net profit; for example 10000 + 250
        // gives 10250.
        this.tableData[5] = FReport.InitialBalance + FReport.NetProfit.Total;
        this.tableData[6] = FReport.NetProfit.Total;
        this.tableData[7] = FReport.GrossProfit[StatisticRowType.Total];
        this.tableData[8] = FReport.Commission[StatisticRowType.Total];
        this.tableData[9] = FReport.ProfitFactor[StatisticRowType.Total];
        this.tableData[10] = FReport.WinLossRatio[StatisticRowType.Total];
        this.tableData[11] = FReport.SharpeRatio[StatisticRowType.Total];
        this.tableData[12] = FReport.AnnualizedGain[StatisticRowType.Total];
        this.tableData[13] = FReport.minBalance;
        this.tableData[14] = FReport.MaximalDrawdown;
        this.tableData[15] = FReport.RelativeDrawdown;
        this.tableData[16] = FReport.RecoveryFactor;
        this.tableData[17] = FReport.NumberOfTrades[StatisticRowType.Total];
        this.tableData[18] = FReport.NumberOfTrades[StatisticRowType.Buy];
        this.tableData[19] = FReport.NumberOfTrades[StatisticRowType.Sell];
        this.tableData[20] = FReport.AverageProfit[StatisticRowType.Total];
        this.tableData[21] = FReport.AverageTradePerDay[StatisticRowType.Total];
        this.tableData[22] = FReport.WinsCount[StatisticRowType.Total];
        this.tableData[23] = FReport.WinsPnl[StatisticRowType.Total];
        this.tableData[24] = FReport.AverageWinProfit[StatisticRowType.Total];
        this.tableData[25] = FReport.ConsecWinsCount[StatisticRowType.Total];
        this.tableData[26] = FReport.LargestWin[StatisticRowType.Total];
        this.tableData[27] = FReport.LossesCount[StatisticRowType.Total];
        this.tableData[28] = FReport.LossesPnl[StatisticRowType.Total];
        this.tableData[29] = FReport.AverageLossProfit[StatisticRowType.Total];
        this.tableData[30] = FReport.ConsecLossesCount[StatisticRowType.Total];
        this.tableData[31] = FReport.LargestLoss[StatisticRowType.Total];
        this.tableData[32] = this.optimizingTime.Ticks;
        this.tableData[33] = this.optimizationIndex;
        // These four slots are placeholders that SetWalkForwardData overwrites.
        this.tableData[34] = 0;
        this.tableData[35] = 0L;
        this.tableData[36] = 0L;
        this.tableData[37] = 0;
        // Repeats the value of slot 10.
        this.tableData[38] = FReport.WinLossRatio[StatisticRowType.Total];
        // The report keeps one average time in the market (a TimeSpan); the slot holds it in whole seconds (an INT column).
        this.tableData[39] = (int)FReport.AverageTimeInMarket.TotalSeconds;
        // Repeats the value of slot 20.
        this.tableData[40] = FReport.AverageProfit[StatisticRowType.Total];
    }

    /// <summary>
    /// The name is the script's file name without its extension, a space, the server time down to
    /// tenths of a second, and then the counter with no separator. For example, a tenths digit of 3
    /// followed by counter 7 makes the name end "...37.xml".
    /// </summary>
    internal static string BuildFilePath(string scriptPath, BacktestResult.StorageLocation mode)
    {
        string directory = BacktestResult.GetDirectoryForMode(mode);
        ProjectPaths.EnsureDirectory(directory);
        string name = Path.GetFileNameWithoutExtension(scriptPath);
        string time = Utils.ServerTime.ToString("dd.MM.yy HH.mm.ss f");
        string counter = (BacktestResult.fileCounter++).ToString();
        return Path.Combine(directory, name + " " + time + counter + ".xml");
    }

    /// <summary>
    /// Any value other than the three listed returns an empty string, so Path.Combine then gives
    /// just the file name.
    /// </summary>
    internal static string GetDirectoryForMode(BacktestResult.StorageLocation mode)
    {
        string result = "";
        switch (mode)
        {
        case BacktestResult.StorageLocation.GridSearch:
            result = ProjectPaths.OptimizationFolder;
            break;
        case BacktestResult.StorageLocation.WalkForward:
            result = ProjectPaths.WalkForwardingFolder;
            break;
        case BacktestResult.StorageLocation.Reports:
            result = ProjectPaths.GetReportsFolder();
            break;
        }
        return result;
    }

    /// <summary>
    /// Deletes every file in the reports folder. The try wraps the whole loop, so the first failed
    /// delete stops the loop and leaves the remaining files in place.
    /// </summary>
    internal static void ClearTempFiles()
    {
        try
        {
            string[] files = Directory.GetFiles(ProjectPaths.GetReportsFolder());
            for (int i = 0; i < files.Length; i++)
            {
                File.Delete(files[i]);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Points the result at a file with the same name in the walk-forward folder and writes it
    /// there; the old file is not removed. If an earlier Save already dropped the heavy data, it is
    /// written here as empty lists with no statistic.
    /// </summary>
    internal void MoveToArchive()
    {
        try
        {
            string value = Path.Combine(ProjectPaths.WalkForwardingFolder, Path.GetFileName(this.fileName));
            this.fileName = value;
            this.Save();
        }
        catch
        {
        }
    }

    internal void Save()
    {
        // A result without a file name is neither written nor cleared.
        if (string.IsNullOrEmpty(this.fileName))
        {
            return;
        }
        try
        {
            XmlDocument xmlDocument = new XmlDocument();
            // A fresh document with a single root "header" element in the report namespace, which
            // WriteXmlContent then fills.
            xmlDocument.LoadXml("<?xml version=\"1.0\"?><header xmlns=\"" + AppTitles.GetReportNamespace() + "\" />");
            this.WriteXmlContent(xmlDocument);
        }
        catch (Exception)
        {
        }
        // Runs even when writing failed, so the heavy data is dropped either way. The result then
        // holds only the header data and the table row.
        this.printMessages = new List<TradeLogicOneExtended>();
        this.tradeMessages = new List<TradeMessage>();
        this.closedPositions = new List<ClosedPosition>();
        this.orderBookMessages = new List<OrderHistory>();
        this.report = null;
    }

    /// <summary>
    /// Writes into the last "header" element of doc, so a caller can append several results to one
    /// document. The attribute names here, including the spellings "qotesProcessed" and
    /// "FilePerfomanceType", must match the ones LoadFromFile reads.
    /// </summary>
    internal void WriteXmlContent(XmlDocument doc)
    {
        XmlNodeList elementsByTagName = doc.GetElementsByTagName("header");
        XmlNode xmlNode = elementsByTagName[elementsByTagName.Count - 1];
        xmlNode.Attributes.Append(doc.CreateAttribute("symbol"));
        xmlNode.Attributes["symbol"].Value = this.instrumentDescription.Serialize();
        xmlNode.Attributes.Append(doc.CreateAttribute("account"));
        xmlNode.Attributes["account"].Value = this.AccountName;
        xmlNode.Attributes.Append(doc.CreateAttribute("period"));
        xmlNode.Attributes["period"].Value = this.period.ToString();
        xmlNode.Attributes.Append(doc.CreateAttribute("qotesProcessed"));
        xmlNode.Attributes["qotesProcessed"].Value = this.quotesProcessed.ToString();
        xmlNode.Attributes.Append(doc.CreateAttribute("qotesIncomed"));
        xmlNode.Attributes["qotesIncomed"].Value = this.quotesIncomed.ToString();
        xmlNode.Attributes.Append(doc.CreateAttribute("barsProcessed"));
        xmlNode.Attributes["barsProcessed"].Value = this.barsProcessed.ToString();
        xmlNode.Attributes.Append(doc.CreateAttribute("moduleFileName"));
        xmlNode.Attributes["moduleFileName"].Value = this.moduleFileName;
        xmlNode.Attributes.Append(doc.CreateAttribute("FilePerfomanceType"));
        xmlNode.Attributes["FilePerfomanceType"].Value = ((int)this.filePerformanceType).ToString();
        string text = "";
        // Every slot is written with a trailing separator, e.g. "3;637...;1.5;". The loader splits
        // with RemoveEmptyEntries, so a slot whose text is empty vanishes and shifts all later
        // slots one position left. Numbers are written with the invariant culture, as the loader
        // parses them.
        for (int i = 0; i < this.tableData.Count; i++)
        {
            text = text + ((IConvertible)this.tableData[i]).ToString(CultureInfo.InvariantCulture) + ";";
        }
        xmlNode.Attributes.Append(doc.CreateAttribute("tableData"));
        xmlNode.Attributes["tableData"].Value = text;
        XmlElement xmlElement = doc.CreateElement("parameters");
        // A null parameter is written as an empty "parameter" element. Each other parameter
        // carries its invariant-culture text, assembly-qualified type, assembly name and full type
        // name, so the loader can rebuild enum values.
        for (int j = 0; j < this.parameters.Count; j++)
        {
            XmlNode xmlNode2 = doc.CreateElement("parameter");
            if (this.parameters[j] != null)
            {
                xmlNode2.Attributes.Append(doc.CreateAttribute("value"));
                xmlNode2.Attributes["value"].Value = Convert.ToString(this.parameters[j], CultureInfo.InvariantCulture);
                Type type = this.parameters[j].GetType();
                xmlNode2.Attributes.Append(doc.CreateAttribute("type"));
                xmlNode2.Attributes["type"].Value = type.AssemblyQualifiedName;
                xmlNode2.Attributes.Append(doc.CreateAttribute("assembly"));
                xmlNode2.Attributes["assembly"].Value = type.Assembly.FullName;
                xmlNode2.Attributes.Append(doc.CreateAttribute("typeName"));
                xmlNode2.Attributes["typeName"].Value = type.FullName;
            }
            xmlElement.AppendChild(xmlNode2);
        }
        xmlNode.AppendChild(xmlElement);
        xmlElement = doc.CreateElement("journal");
        for (int k = 0; k < this.printMessages.Count; k++)
        {
            xmlElement.AppendChild(this.printMessages[k].ToXml(doc));
        }
        xmlNode.AppendChild(xmlElement);
        xmlElement = doc.CreateElement("trades");
        // The serialized lists are stored as element text, so the XML serializer's own markup is
        // escaped inside the report file.
        xmlElement.InnerText = XmlSerializerHelper.SerializeWithStandardSettings(this.tradeMessages);
        xmlNode.AppendChild(xmlElement);
        xmlElement = doc.CreateElement("closedPositions");
        xmlElement.InnerText = XmlSerializerHelper.SerializeWithStandardSettings(this.closedPositions);
        xmlNode.AppendChild(xmlElement);
        xmlElement = doc.CreateElement("orderBookMessages");
        xmlElement.InnerText = XmlSerializerHelper.SerializeWithStandardSettings(this.orderBookMessages);
        xmlNode.AppendChild(xmlElement);
        // Omitted when no report is held, as after an earlier Save, so a second save writes no
        // statistic.
        if (this.report != null)
        {
            xmlElement = doc.CreateElement("statistic");
            xmlElement.InnerText = XmlSerializerHelper.SerializeWithStandardSettings(this.report, true);
            xmlNode.AppendChild(xmlElement);
        }
        if (this.indicatorsElement != null)
        {
            xmlElement = doc.CreateElement("indicators");
            xmlElement.InnerXml = this.indicatorsElement.InnerXml;
            xmlNode.AppendChild(xmlElement);
        }
        ProjectPaths.EnsureDirectory(Path.GetDirectoryName(this.saveFileName));
        // Saves to saveFileName when that is set, otherwise to fileName.
        doc.Save((this.saveFileName == null) ? this.fileName : this.saveFileName);
    }

    /// <summary>
    /// Every error is swallowed by the outer catch. Fields read before the failing step keep their
    /// new values, and later ones keep what they held before. The indicators, journal, trades,
    /// positions and order book are always read from the file's first element of each kind,
    /// whatever the header index is.
    /// </summary>
    private void LoadFromFile(bool full)
    {
        if (string.IsNullOrEmpty(this.fileName))
        {
            return;
        }
        try
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(this.fileName);
            XmlNode xmlNode = xmlDocument.GetElementsByTagName("header")[this.headerIndex];
            this.instrumentDescription = InstrumentDescription.Deserialize(xmlNode.Attributes["symbol"].Value);
            this.AccountName = xmlNode.Attributes["account"].Value;
            this.period = int.Parse(xmlNode.Attributes["period"].Value);
            this.quotesProcessed = int.Parse(xmlNode.Attributes["qotesProcessed"].Value);
            this.quotesIncomed = int.Parse(xmlNode.Attributes["qotesIncomed"].Value);
            this.barsProcessed = int.Parse(xmlNode.Attributes["barsProcessed"].Value);
            this.moduleFileName = xmlNode.Attributes["moduleFileName"].Value;
            // The indicators element is copied into a node owned by the shared settings document,
            // so it outlives the file's XmlDocument.
            if (xmlDocument.GetElementsByTagName("indicators") != null && xmlDocument.GetElementsByTagName("indicators").Count > 0)
            {
                XmlNode xmlNode2 = xmlDocument.GetElementsByTagName("indicators")[0];
                if (this.indicatorsElement == null)
                {
                    this.indicatorsElement = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("indicators");
                }
                this.indicatorsElement.InnerXml = xmlNode2.InnerXml;
            }
            // The performance type is optional. A missing or unparsable value leaves the current
            // value unchanged.
            try
            {
                if (xmlNode.Attributes["FilePerfomanceType"] != null)
                {
                    this.filePerformanceType = (FilePerformanceType)int.Parse(xmlNode.Attributes["FilePerfomanceType"].Value);
                }
            }
            catch
            {
            }
            this.parameters = new ArrayList();
            // Older format: the parameters are kept as one semicolon-separated attribute. Each
            // entry is parsed as a double (first checked in the current culture), then as a
            // boolean, and otherwise stored as null, so enum values cannot be restored from this
            // form.
            if (xmlNode.Attributes["parameters"] != null)
            {
                string[] array = xmlNode.Attributes["parameters"].Value.Split(new char[]
                {
                    ';'
                }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < array.Length; i++)
                {
                    double num;
                    bool flag;
                    if (double.TryParse(array[i], out num))
                    {
                        this.parameters.Add(Utils.ConvertToDoubleWithInvariantCulture(array[i]));
                    }
                    else if (bool.TryParse(array[i], out flag))
                    {
                        this.parameters.Add(flag);
                    }
                    else
                    {
                        this.parameters.Add(null);
                    }
                }
            }
            else
            {
                XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("parameters");
                if (elementsByTagName != null && elementsByTagName.Count > 0)
                {
                    foreach (object obj in elementsByTagName[this.headerIndex].ChildNodes)
                    {
                        XmlNode xmlNode3 = (XmlNode)obj;
                        string value = xmlNode3.Attributes["value"].Value;
                        double num2;
                        bool flag2;
                        // Integer parameters also pass this test, so an int saved as "3" comes
                        // back as the double 3.0.
                        if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out num2))
                        {
                            this.parameters.Add(Utils.ConvertToDoubleWithInvariantCulture(value));
                        }
                        else if (bool.TryParse(value, out flag2))
                        {
                            this.parameters.Add(flag2);
                        }
                        else
                        {
                            string value2 = (xmlNode3.Attributes["type"] != null) ? xmlNode3.Attributes["type"].Value : "";
                            string value3 = (xmlNode3.Attributes["typeName"] != null) ? xmlNode3.Attributes["typeName"].Value : "";
                            string assembly = (xmlNode3.Attributes["assembly"] != null) ? xmlNode3.Attributes["assembly"].Value : "";
                            // An enum name such as a member of the parameter's enum type fails
                            // both numeric and boolean parsing. Its type is then found by
                            // assembly-qualified name or, failing that, by searching the loaded
                            // assemblies; if no enum type is found, null is stored in its place.
                            Type type = Type.GetType(value2);
                            if (type == null && !string.IsNullOrEmpty(value3) && !string.IsNullOrEmpty(assembly))
                            {
                                try
                                {
                                    // When several loaded assemblies share the full name, the last
                                    // one listed is used.
                                    Assembly assembly2 = (from x in AppDomain.CurrentDomain.GetAssemblies()
                                    where x.FullName == assembly
                                    select x).LastOrDefault<Assembly>();
                                    if (assembly2 != null)
                                    {
                                        type = assembly2.GetType(value3);
                                    }
                                }
                                catch
                                {
                                }
                            }
                            if (type != null && type.IsEnum)
                            {
                                this.parameters.Add(Enum.Parse(type, value));
                            }
                            else
                            {
                                this.parameters.Add(null);
                            }
                        }
                    }
                }
            }
            string[] array2 = xmlNode.Attributes["tableData"].Value.Split(new char[]
            {
                ';'
            }, StringSplitOptions.RemoveEmptyEntries);
            // A fresh 41-slot row; extra entries in the file are ignored. Each slot's text is
            // converted according to the column type OptimizationRow reports for that position,
            // and an unlisted type leaves the slot null.
            this.tableData = new ArrayList(new object[41]);
            OptimizationRow optimizationRow = new OptimizationRow();
            for (int j = 0; j < array2.Length; j++)
            {
                if (j < this.tableData.Count)
                {
                    switch (optimizationRow.GetDataType(j))
                    {
                    case QuickTableComparingType.Double:
                        this.tableData[j] = Utils.ConvertToDoubleWithInvariantCulture(array2[j]);
                        break;
                    case QuickTableComparingType.Integer:
                        // Integer and long slots are parsed as a double first and then truncated;
                        // for example "12.0" becomes 12.
                        this.tableData[j] = (int)Utils.ConvertToDoubleWithInvariantCulture(array2[j]);
                        break;
                    case QuickTableComparingType.Long:
                        this.tableData[j] = (long)Utils.ConvertToDoubleWithInvariantCulture(array2[j]);
                        break;
                    case QuickTableComparingType.String:
                        this.tableData[j] = array2[j];
                        break;
                    }
                }
            }
            // The full read also restores the journal, trades, closed positions, order history and
            // statistic report. Each of these is replaced only when its element exists and
            // deserializes to a non-null value.
            if (full)
            {
                XmlNodeList elementsByTagName2 = xmlDocument.GetElementsByTagName("journal");
                if (elementsByTagName2.Count > 0)
                {
                    this.printMessages = TradeLogicOneExtended.ReadList(elementsByTagName2[0]);
                }
                elementsByTagName2 = xmlDocument.GetElementsByTagName("trades");
                if (elementsByTagName2.Count > 0)
                {
                    object obj2 = XmlSerializerHelper.DeserializeWithStandardSettings(elementsByTagName2[0].InnerText);
                    if (obj2 != null)
                    {
                        this.tradeMessages = (List<TradeMessage>)obj2;
                    }
                }
                // The current session's data cache, or null when there is no application instance
                // or session. Loaded positions and order history entries are attached to it.
                TradeHistory.DataCache2 dataCache = (Charting.AppContext.Instance != null && global::Charting.UserSession.Current != null) ? global::Charting.UserSession.Current.DCache : null;
                elementsByTagName2 = xmlDocument.GetElementsByTagName("closedPositions");
                if (elementsByTagName2.Count > 0)
                {
                    object obj3 = XmlSerializerHelper.DeserializeWithStandardSettings(elementsByTagName2[0].InnerText);
                    if (obj3 != null)
                    {
                        this.closedPositions = (List<ClosedPosition>)obj3;
                        for (int k = 0; k < this.closedPositions.Count; k++)
                        {
                            this.closedPositions[k].FDataCache = dataCache;
                        }
                    }
                }
                elementsByTagName2 = xmlDocument.GetElementsByTagName("orderBookMessages");
                if (elementsByTagName2.Count > 0)
                {
                    object obj4 = XmlSerializerHelper.DeserializeWithStandardSettings(elementsByTagName2[0].InnerText);
                    if (obj4 != null)
                    {
                        this.orderBookMessages = (List<OrderHistory>)obj4;
                        for (int l = 0; l < this.orderBookMessages.Count; l++)
                        {
                            OrderHistory orderHistory = this.orderBookMessages[l];
                            orderHistory.FDataCache = dataCache;
                            string instrumentStr = orderHistory.InstrumentStr;
                            // The instrument is first looked up by its stored tradable id and
                            // route. If none is found, the stored instrument text is converted to
                            // the newer form and looked up again through the session's
                            // auto-creating instrument source.
                            orderHistory.Instrument = dataCache.Instruments.GetInstrumentByTradableRoute(orderHistory.TradableId, orderHistory.RouteId);
                            if (orderHistory.Instrument == null && global::Charting.UserSession.Current != null)
                            {
                                string newInstrument = CachedInstrument.ConvertToNewInstrument(instrumentStr);
                                orderHistory.Instrument = global::Charting.UserSession.Current.GetInstrumentAutoCreation().GetInstrumentByTradableRoute(newInstrument, orderHistory.RouteId);
                            }
                            orderHistory.Account = dataCache.AccountCache.GetAccountById(orderHistory.AccountStr);
                        }
                    }
                }
                // The statistic has its own try, so a report that fails to deserialize is logged
                // while the data already read stays in place.
                try
                {
                    elementsByTagName2 = xmlDocument.GetElementsByTagName("statistic");
                    if (elementsByTagName2.Count > 0)
                    {
                        this.report = (XmlSerializerHelper.DeserializeWithStandardSettings(elementsByTagName2[0].InnerText) as StatisticReport);
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Always false here; the setter discards the value.
    /// </summary>
    public bool VisualizeBacktesting
    {
        get
        {
            return false;
        }
        set
        {
        }
    }

    /// <summary>
    /// The name is stored before the lookup, so it survives even when the lookup throws, for
    /// example when there is no current session; the error is then logged.
    /// </summary>
    public string AccountName
    {
        get
        {
            return this.accountName;
        }
        set
        {
            this.accountName = value;
            try
            {
                Account account = null;
                // The account is looked up in the backtesting route's cache (the tester's connection,
                // registered under RouteNames.TESTER); when not found, Accounts keeps its earlier value.
                TradeHistory.DataCache2 routeDataCache = global::Charting.UserSession.Current.GetDataCache(RouteNames.TESTER.ToString());
                if (routeDataCache != null)
                {
                    account = routeDataCache.AccountCache.GetAccountById(this.AccountName);
                }
                if (account != null)
                {
                    this.accounts = new Account[]
                    {
                        account
                    };
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }
    }

    public Account[] Accounts
    {
        get
        {
            return this.accounts;
        }
    }

    /// <summary>
    /// The first resolved account, or null while none has been resolved.
    /// </summary>
    public virtual Account AccountValueProperty
    {
        get
        {
            Account result;
            try
            {
                if (this.accounts != null && this.accounts.Length != 0)
                {
                    result = this.accounts[0];
                }
                else
                {
                    result = null;
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                result = null;
            }
            return result;
        }
    }

    /// <summary>
    /// Always null here; the setter discards the value.
    /// </summary>
    public Charting3.ChartHost Parent
    {
        get
        {
            return null;
        }
        set
        {
        }
    }

    public StatisticReport Report
    {
        get
        {
            return this.report;
        }
        set
        {
            this.report = value;
        }
    }

    /// <summary>
    /// Always reports ExecutionMode.e4Chart; the setter discards the value.
    /// </summary>
    public ExecutionMode RuntimeMode
    {
        get
        {
            return ExecutionMode.e4Chart;
        }
        set
        {
        }
    }

    public event PrintEventHandler PrintEvent;

    public event PrintEventHandler AlertEvent;

    public List<TradeLogicOneExtended> PrintMessages
    {
        get
        {
            return this.printMessages;
        }
    }

    public event TradeMessageEventHandler TradeMessageEvent;

    public List<TradeMessage> TradeMessages
    {
        get
        {
            return this.tradeMessages;
        }
    }

    public event ClosedPositionEventHandler ClosedPositionEvent;

    public List<ClosedPosition> ClosedPositions
    {
        get
        {
            return this.closedPositions;
        }
    }

    public event OrderBookMessageEventHandler OrderBookMessageEvent;

    public List<OrderHistory> OrderBookMessages
    {
        get
        {
            return this.orderBookMessages;
        }
    }

    /// <summary>The values of the result's table row, one per optimizer column (FillTableData fills them).</summary>
    internal ArrayList Values
    {
        get
        {
            return this.tableData;
        }
    }

    /// <summary>The strategy's input values the result was run with.</summary>
    internal ArrayList ParameterValues
    {
        get
        {
            return this.parameters;
        }
    }

    /// <summary>The same input values as text in the current culture (null where a value is null).</summary>
    internal List<string> Variables
    {
        get
        {
            // Built fresh on each call, so changes to the returned list do not reach the stored
            // parameters.
            return this.parameters.Cast<object>().Select(v => v == null ? null : v.ToString()).ToList();
        }
    }

    /// <summary>Set while the optimizer applies this result to the back tester.</summary>
    internal bool IsApplying { get; set; }

    /// <summary>Drops the loaded trades, order history and closed positions (the table row, journal and report stay).</summary>
    internal void Release()
    {
        // Goes through the IsFullyLoaded setter, which clears those lists without touching the
        // file.
        this.IsFullyLoaded = false;
    }

    /// <summary>
    /// Holds any object a caller attaches. It is never written to or read from the file.
    /// </summary>
    public object OptimizationResult
    {
        get
        {
            return this.optimizationResult;
        }
        set
        {
            this.optimizationResult = value;
        }
    }

    /// <summary>
    /// Chooses the folder BuildFilePath writes into. Only WalkForward and GridSearch relate to the
    /// file's performance type, which the strategy constructor sets separately from its
    /// walkForwarding flag.
    /// </summary>
    public enum StorageLocation
    {
        GridSearch,
        WalkForward,
        Reports
    }

    /// <summary>
    /// Set only by the AccountName setter, and only when the account is found; until then it stays
    /// null.
    /// </summary>
    private Account[] accounts;
}
