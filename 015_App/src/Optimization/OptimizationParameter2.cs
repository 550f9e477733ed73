/*
 * Holds one input's optimization range (name, index, min, max, precision, use flag and a free Tag)
 * and writes it to and reads it from a "parameter" XML element. Min, Max, Precision, Use and
 * ValueAt are virtual, so subclasses can derive them; the base ValueAt returns the number
 * unchanged. DisplayName passes the stored name through the shared ErrorReporter context when one
 * exists.
 */
using System;
using System.Xml;
using com.TalnoNor.Trading.util;

using System.Web;
using FontStyle = System.Drawing.FontStyle;
using StringAlignment = System.Drawing.StringAlignment;

namespace Optimization
{
    using ScriptProcess = ProjectModel.ErrorReporter;
    class OptimizationParameter2
    {
        private string _name;

        private int _index;

        private double _min;

        private double _max;

        private int _precision;

        private bool _use;

        private object _tag;

        private bool _isNumeric = true;

        internal string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// The getter returns the raw name when there is no shared context. The setter writes the
        /// same field as Name, so it replaces the raw name, not a translated one.
        /// </summary>
        internal string DisplayName
        {
            get
            {
                if (ScriptProcess.SharedContext == null)
                {
                    return _name;
                }
                return ScriptProcess.SharedContext.ResolveName(_name);
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>The parameter's id in the optimizer's tables: its index among the strategy's inputs.</summary>
        internal int Id
        {
            get
            {
                return _index;
            }
        }

        /// <summary>Whether the optimizer steps through the range as numbers (false for a boolean input).</summary>
        internal bool IsNumeric
        {
            get
            {
                return _isNumeric;
            }
            set
            {
                _isNumeric = value;
            }
        }

        /// <summary>
        /// Shares its field with Id, so setting Index also changes Id.
        /// </summary>
        internal int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        internal virtual double Min
        {
            get
            {
                return _min;
            }
            set
            {
                _min = value;
            }
        }

        internal virtual double Max
        {
            get
            {
                return _max;
            }
            set
            {
                _max = value;
            }
        }

        internal virtual int Precision
        {
            get
            {
                return _precision;
            }
            set
            {
                _precision = value;
            }
        }

        /// <summary>
        /// The search step, taken from the input's descriptor (not saved with the settings).
        /// </summary>
        internal double Step { get; set; }

        /// <summary>
        /// True after the parameterless constructor; false after the XML constructor, which does
        /// not read the "use" attribute.
        /// </summary>
        internal virtual bool Use
        {
            get
            {
                return _use;
            }
            set
            {
                _use = value;
            }
        }

        /// <summary>
        /// Kept only in memory; ToXml does not write it.
        /// </summary>
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        /// <summary>
        /// Creates the element in the shared settings XML document. It writes the use argument
        /// rather than the Use property, and it leaves out Step, Tag and IsNumeric.
        /// </summary>
        internal XmlNode ToXml(bool use)
        {
            XmlElement node = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("parameter");
            node.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("name"));
            node.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("index"));
            node.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("min"));
            node.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("max"));
            node.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("precision"));
            node.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("use"));
            node.Attributes["name"].Value = _name;
            node.Attributes["index"].Value = _index.ToString();
            node.Attributes["min"].Value = _min.ToString();
            node.Attributes["max"].Value = _max.ToString();
            node.Attributes["precision"].Value = _precision.ToString();
            node.Attributes["use"].Value = use.ToString();
            return node;
        }

        /// <summary>
        /// Starts in use, with zero range and precision and IsNumeric true.
        /// </summary>
        internal OptimizationParameter2()
        {
            _use = true;
        }
        /// <summary>
        /// Reads name, index, min, max and precision. A missing attribute throws a
        /// NullReferenceException on .Value, and a non-integer index or precision makes int.Parse
        /// throw a FormatException.
        /// </summary>
        internal OptimizationParameter2(XmlNode what)
        {
            _name = what.Attributes["name"].Value;
            _index = int.Parse(what.Attributes["index"].Value);
            _min = Utils.ParseNumber(what.Attributes["min"].Value);
            _max = Utils.ParseNumber(what.Attributes["max"].Value);
            _precision = int.Parse(what.Attributes["precision"].Value);
        }

        internal virtual object ValueAt(double value)
        {
            return value;
        }
    }
}
