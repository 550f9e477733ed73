namespace BuilderPanels;

using System.Collections;
using System.Xml;

/// <summary>The values the strategy optimizer writes on a result it has scored (FinanceOptimizer.ProcessResult).</summary>
public partial class BacktestResult
{
    /// <summary>The strategy's input values of the result (= the list ParameterValues reads).</summary>
    internal ArrayList Parameters
    {
        get { return this.parameters; }
        set { this.parameters = value; }
    }

    /// <summary>The optimizer's score of the result (= the target, slot 2 of the table row).</summary>
    internal double ResultValue
    {
        get { return this.target; }
        set { this.target = value; }
    }

    /// <summary>The index of the optimization the result belongs to (= slot 33 of the table row).</summary>
    internal string ResultIndex
    {
        get { return this.optimizationIndex; }
        set { this.optimizationIndex = value; }
    }

    /// <summary>
    /// Writes the result as one more header of an export file (the optimizer panel's "Export result"): a header
    /// element is added under the document's root and filled as Save fills its own file, and the document is saved
    /// to the export path. Reading it back with the (fileName, readAllData, index) constructor gives the result.
    /// </summary>
    internal void ExportTo(XmlDocument doc, string path)
    {
        // A listed result holds only its header data; its journal, trades and positions are read back from its own
        // file for the export and dropped again after it (a result not written yet still holds them).
        bool reload = !this.isFullyLoaded && !string.IsNullOrEmpty(this.fileName) && System.IO.File.Exists(this.fileName);
        if (reload)
        {
            this.IsFullyLoaded = true;
        }
        doc.DocumentElement.AppendChild(doc.CreateElement("header"));
        string ownPath = this.saveFileName;
        this.saveFileName = path;
        try
        {
            this.WriteXmlContent(doc);
        }
        finally
        {
            this.saveFileName = ownPath;
            if (reload)
            {
                this.IsFullyLoaded = false;
            }
        }
    }
}
