/*
 * A constraint whose comparison value is named instead of fixed. It is built with a base value of
 * 0 and adds a valueName attribute to the base's XML; ValueConstration.FromXml uses that attribute
 * to recreate this type.
 */
using Optimization;
using Statistics;

using System.Xml;
using StringAlignment = System.Drawing.StringAlignment;

using com.TalnoNor.Trading.controls.builder.cache;
using BacktestResultFile = BuilderPanels.BacktestResult;
using OptimizationTask = Optimization.FinanceOptimizer;

namespace Optimization
{
    class VariableConstration : ValueConstration
    {
        string valueName;
        internal string ValueName
        {
            get { return valueName; }
            set { valueName = value; }

        }

        internal VariableConstration(Target target, CompareMode cmpMode, string valueName)
            : base(target, cmpMode, 0)
        {
            this.valueName = valueName;
        }

        /// <summary>
        /// Scores against 0, and valueName is not used. For example, MoreOrEqual with a target
        /// value of 5 gives 5.
        /// </summary>
        internal override double Calculate(BacktestResultFile performance, OptimizationTask task)
        {
            return Calculate(performance, task, 0);
        }

        internal override XmlNode ToXml()
        {
            XmlElement node = (XmlElement)base.ToXml();
            node.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("valueName"));
            node.Attributes["valueName"].Value = valueName;
            return node;
        }
    }
}
