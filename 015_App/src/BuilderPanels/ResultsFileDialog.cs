using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
    /// <summary>
    /// The optimizer panel's export and import of results: one XML file holding a result header per row (the
    /// layout of the result files the optimizer keeps, several headers in one document). Export writes the
    /// given rows' results; import reads every result of a chosen file and adds a row for each to the list.
    /// </summary>
    internal static class ResultsFileDialog
    {
        private const string Filter = "Optimization results (*.xml)|*.xml|All files (*.*)|*.*";

        /// <summary>
        /// Asks for the file (fileName is the name offered) and exports (import false) or imports (import true)
        /// the rows. OK when a file was written or read.
        /// </summary>
        internal static DialogResult Run(List<OptimizationRow> rows, string fileName, bool import)
        {
            return import ? Import(rows, fileName) : Export(rows, fileName);
        }

        private static DialogResult Export(List<OptimizationRow> rows, string fileName)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = Filter;
                dialog.FileName = fileName;
                dialog.DefaultExt = "xml";
                dialog.AddExtension = true;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return DialogResult.Cancel;
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<?xml version=\"1.0\"?><results />");
                foreach (OptimizationRow row in rows)
                {
                    if (row != null && row.PerformItems != null)
                    {
                        row.PerformItems.ExportTo(doc, dialog.FileName);
                    }
                }
                // Rows without a result leave the document as it is; it is still written, so the file exists.
                doc.Save(dialog.FileName);
                return DialogResult.OK;
            }
        }

        private static DialogResult Import(List<OptimizationRow> rows, string fileName)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = Filter;
                dialog.FileName = fileName;
                dialog.CheckFileExists = true;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return DialogResult.Cancel;
                }

                int count;
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(dialog.FileName);
                    count = doc.GetElementsByTagName("header").Count;
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                    return DialogResult.Abort;
                }

                for (int i = 0; i < count; i++)
                {
                    BacktestResult result = new BacktestResult(dialog.FileName, false, i);
                    OptimizationRow row = new OptimizationRow(result, Charting.AppContext.Instance.GetSettings());
                    result.OptimizationResult = row;
                    rows.Add(row);
                }
                return DialogResult.OK;
            }
        }
    }
}
