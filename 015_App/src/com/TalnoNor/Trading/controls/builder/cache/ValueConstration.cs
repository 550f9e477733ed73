/*
 * Describes one optimization constraint, made of a target, a comparison and a fixed value, and
 * scores it against a finished backtest. It is stored as a "condition" XML element. Calculate
 * returns a signed margin: positive when the comparison holds with room to spare, zero at the
 * boundary, and negative when it is violated. FromXml picks the type from the XML, so a valueName
 * attribute yields a VariableConstration.
 */
using Optimization;
using Statistics;
using com.TalnoNor.Trading.util;

using System;
using System.Web;
using System.Xml;
using FontStyle = System.Drawing.FontStyle;
using StringAlignment = System.Drawing.StringAlignment;
// The optimizer scores each backtest with its constraints: FinanceOptimizer.ProcessResult calls
// constraint.Calculate(result, this) with the finished BacktestResult and itself, whose
// GetTargetValue(BacktestResult, Target) reads the target; the strategy is its IAccountPerformItems.
using BacktestResultFile = BuilderPanels.BacktestResult;
using OptimizationTask = Optimization.FinanceOptimizer;
using Strategy = Performance.IAccountPerformItems;

namespace com.TalnoNor.Trading.controls.builder.cache
{
    [Serializable]
    class ValueConstration
    {
        protected Target _parameter;
        protected string _name;
        protected CompareMode _сompare;
        private double _value;
        internal Target Parameter
        {
            get { return _parameter; }
            set { this._parameter = value; }
        }
        internal string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        internal CompareMode Compare
        {
            get { return _сompare; }
            set { _сompare = value; }
        }
        internal double Value
        {
            get { return _value; }
            set { this._value = value; }
        }
        internal ValueConstration(Target target, CompareMode cmpMode, double value)
        {
            _parameter = target;
            _сompare = cmpMode;
            _value = value;
        }

        protected double GetParameterValue(Strategy strategy, string name)
        {
            return 0;
        }

        /// <summary>
        /// Worked example with a target value of 12 and a value of 10: MoreOrEqual gives 2,
        /// LessOrEqual gives -2, and Equal gives -2. Equal can never be positive, and Default
        /// returns 0, so it never counts as violated.
        /// </summary>
        protected double Calculate(BacktestResultFile performance, OptimizationTask task, double value)
        {
            double targetValue = task.GetTargetValue(performance, _parameter);
            switch (_сompare)
            {
                case CompareMode.MoreOrEqual:
                    return targetValue - value;//Violation for ConstMin
                case CompareMode.LessOrEqual:
                    return value - targetValue;//Violation for ConstMax
                case CompareMode.Equal:
                    return -Math.Abs(value - targetValue);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Compares against the stored value; subclasses may override this to supply another value.
        /// </summary>
        internal virtual double Calculate(BacktestResultFile performance, OptimizationTask task)
        {
            return Calculate(performance, task, _value);
        }
        /// <summary>
        /// Writes the target and comparison as enum names and the value as text, which FromXml
        /// parses back.
        /// </summary>
        internal virtual XmlNode ToXml()
        {
            XmlElement node = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("condition");
            node.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("parameter"));
            node.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("name"));
            node.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("compare"));
            node.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("value"));
            node.Attributes["parameter"].Value = _parameter.ToString();
            node.Attributes["name"].Value = _name;
            node.Attributes["compare"].Value = _сompare.ToString();
            node.Attributes["value"].Value = _value.ToString();
            return node;
        }
        /// <summary>
        /// An unknown target or comparison name makes Enum.Parse throw, and a missing attribute
        /// throws on .Value. Name is restored on both paths. The variable form reads no "value"
        /// attribute, so its value is always 0.
        /// </summary>
        internal static ValueConstration FromXml(XmlNode what)
        {
            Target tgt = (Target)Enum.Parse(typeof(Target), what.Attributes["parameter"].Value);
            string name = what.Attributes["name"].Value;
            CompareMode m = (CompareMode)Enum.Parse(typeof(CompareMode), what.Attributes["compare"].Value);
            double val;
            if (what.Attributes["valueName"] == null)
            {
                val = Utils.ParseNumber(what.Attributes["value"].Value);
                return new ValueConstration(tgt, m, val) { Name = name };
            }
            else
            {
                string valName = what.Attributes["valueName"].Value;
                return new VariableConstration(tgt, m, valName) { Name = name };
            }
        }
    }
}
