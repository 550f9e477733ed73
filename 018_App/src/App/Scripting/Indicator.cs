/*
 * Describes how an indicator's output lines are drawn and stores those settings. IndicatorLine
 * holds one line's color, style, width, symbol and visibility, with a shared Default supplying the
 * values for new lines. IndicatorSettings keeps the ordered list of lines under a fixed cap, picks
 * an unused palette color for each new named line and keeps at least one line when removing. The
 * settings round-trip through an XML element (ToXmlNode and LoadFromXml) and through a flat
 * Hashtable with 1-based "lineN.Field" keys (ToHashtable and ApplyOptions).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using Bytecode;

namespace App.Scripting
{
    public class IndicatorLine
    {
        public Color color;
        public int style;
        public int width;
        public string name;
        public int symbol;  //We use number because we need save method etc
        private bool m_isShowLine;

        #region static stuff
        /// <summary>
        /// Default is built once, before any line is created, and lines made by name copy its
        /// style, width and symbol.
        /// </summary>
        static IndicatorLine() { Default = new IndicatorLine("Line 1", Color.Blue, 0, 1, 217); }
        /// <summary>
        /// Its fields are public and mutable, so changing them changes what lines created
        /// afterwards start with.
        /// </summary>
        public static readonly IndicatorLine Default;
        #endregion

        public bool Visible
        {
            get { return m_isShowLine; }
            set { m_isShowLine = value; }
        }

        public IndicatorLine(string name)
            : this(name, Default.color, Default.style, Default.width, Default.symbol)
        {
        }

        public IndicatorLine(string name, Color color, int style, int width, int symbol)
        {
            this.name = name;
            this.color = color;
            this.style = style;
            this.width = width;
            this.symbol = symbol;
            // Every new line starts visible.
            m_isShowLine = true;
        }
    }

    public class IndicatorSettings : IDisposable
    {
        #region static stuff
        static IndicatorSettings()
        {
            colors = new List<Color>(8);
            // The palette is tried in this order when a new named line needs a color.
            colors.AddRange(new Color[] { Color.Blue, Color.Red, Color.Green, Color.Brown, Color.Orange, Color.Violet, Color.Gray, Color.Olive, Color.Purple });
        }

        static private List<Color> colors;
        #endregion static stuff

        #region const

        /// <summary>
        /// The cap includes the main line, so AddLine accepts at most 19 lines.
        /// </summary>
        private const int MAX_LINES = 20;

        #endregion const

        private bool m_runtimeStyleSeparate;
        private List<IndicatorLine> m_lines;

        #region public vars

        public bool SeparateWindow
        {
            get { return m_runtimeStyleSeparate; }
            set { m_runtimeStyleSeparate = value; }
        }

        #endregion public vars

        public List<IndicatorLine> Lines { get { return m_lines; } }

        public IndicatorLine this[int i]
        {
            get
            {
                // An index out of range gives null instead of throwing.
                if ((i >= 0) && (i < m_lines.Count)) return m_lines[i];
                return null;
            }
        }

        public IndicatorLine this[string name]
        {
            get
            {
                // Returns the first line whose name matches exactly, or null.
                for (int i = 0; i < LineCount; i++)
                    if (m_lines[i].name == name) return m_lines[i];
                return null;
            }
        }

        public int LineCount
        {
            get { return m_lines.Count; }
            set
            {
                int delta = Math.Abs(value - m_lines.Count);
                if (value > m_lines.Count)
                    for (int i = 0; i < delta; i++)
                        AddNamedLine("Line " + m_lines.Count.ToString());
                else if (value < m_lines.Count)
                    for (int i = 0; i < delta; i++)
                        m_lines.RemoveAt(m_lines.Count - 1);
            }
        }

        internal bool ContainsLine(string name)
        {
            for (int i = 0; i < LineCount; i++)
                if (m_lines[i].name == name) return true;
            return false;
        }

        private Color GetFreeColor()
        {
            foreach (Color c in colors)
            {
                bool add = true;
                foreach (IndicatorLine line in m_lines)
                {
                    // Colors are compared by ARGB value, so a named color and an unnamed one with
                    // the same ARGB count as the same color.
                    if (line.color.ToArgb() == c.ToArgb())
                    {
                        add = false;
                        break;
                    }
                }
                if (add)
                    return c;
            }
            // When every palette color is taken, lines fall back to the default blue.
            return IndicatorLine.Default.color;
        }

        #region methods

        public IndicatorLine AddLine(string name, Color color, int style, int width, int symbol)
        {
            // Beyond the cap nothing is added, and null is returned.
            if (LineCount < MAX_LINES - 1) // -1 For Main line
            {
                IndicatorLine line = new IndicatorLine(name, color, style, width, symbol);
                m_lines.Add(line);
                return line;
            }
            return null;
        }

        public IndicatorLine AddNamedLine(string name)
        {
            // A new named line gets the first unused palette color and the default style, width
            // and symbol.
            Color c = GetFreeColor();
            return AddLine(name, c, IndicatorLine.Default.style, IndicatorLine.Default.width, IndicatorLine.Default.symbol);
        }

        public bool RemoveLine(int i)
        {
            // The last remaining line can never be removed, so the list never becomes empty
            // through this method.
            if ((i >= 0) && (i < LineCount) && (LineCount > 1)) //Нельзя удалить Main
            {
                m_lines.RemoveAt(i);
                return true;
            }
            else
                return false;
        }

        internal IndicatorSettings()
        {
            // New settings draw in the main window and have no lines.
            m_runtimeStyleSeparate = false;
            m_lines = new List<IndicatorLine>();
        }

        internal void LoadFromXml(XmlNode from)
        {
            // A missing "separate" attribute leaves the current setting unchanged.
            if (from.Attributes["separate"] != null)
                m_runtimeStyleSeparate = bool.Parse(from.Attributes["separate"].Value);

            // Each child element adds one line after any existing ones. name, color, style and
            // width must be present, while symbol and visible fall back to the default symbol and
            // true.
            for (int i = 0; i < from.ChildNodes.Count; i++)
            {
                XmlAttributeCollection atts = from.ChildNodes[i].Attributes;
                string name = atts["name"].Value;
                // The color is stored as a signed ARGB integer, the form written by ToXmlNode.
                Color color = Color.FromArgb(Int32.Parse(atts["color"].Value));
                int style = Int32.Parse(atts["style"].Value);
                int width = Int32.Parse(atts["width"].Value);
                int symbol = atts["symbol"]==null? IndicatorLine.Default.symbol : Int32.Parse(atts["symbol"].Value);
                bool visible = atts["visible"] == null ? true : Boolean.Parse(atts["visible"].Value);
                IndicatorLine line = AddLine(name, color, style, width, symbol);
                line.Visible = visible;
            }
        }

        internal XmlNode ToXmlNode(XmlDocument xmlDoc)
        {
            // Each created node is imported into xmlDoc before it is appended, so the returned
            // element belongs to xmlDoc.
            XmlNode lines = xmlDoc.ImportNode(ScriptUtilities.CreateElement("indicatorOptions", ""), true);
            lines.Attributes.Append((XmlAttribute)xmlDoc.ImportNode(ScriptUtilities.CreateAttribute("separate", SeparateWindow), true));

            for (int ind = 0; ind < LineCount; ind++)
            {
                XmlNode line = lines.AppendChild(xmlDoc.ImportNode(ScriptUtilities.CreateElement("line", ""), true));
                line.Attributes.Append((XmlAttribute)xmlDoc.ImportNode(ScriptUtilities.CreateAttribute("name", m_lines[ind].name), true));
                line.Attributes.Append((XmlAttribute)xmlDoc.ImportNode(ScriptUtilities.CreateAttribute("color", m_lines[ind].color.ToArgb().ToString()), true));
                line.Attributes.Append((XmlAttribute)xmlDoc.ImportNode(ScriptUtilities.CreateAttribute("style", m_lines[ind].style.ToString()), true));
                line.Attributes.Append((XmlAttribute)xmlDoc.ImportNode(ScriptUtilities.CreateAttribute("width", m_lines[ind].width.ToString()), true));
                line.Attributes.Append((XmlAttribute)xmlDoc.ImportNode(ScriptUtilities.CreateAttribute("symbol", m_lines[ind].symbol.ToString()), true));
                // Visible is written as "True" or "False", which Boolean.Parse accepts when the
                // settings are loaded again.
                line.Attributes.Append((XmlAttribute)xmlDoc.ImportNode(ScriptUtilities.CreateAttribute("visible", m_lines[ind].Visible.ToString()), true));
            }

            return lines;
        }

        /// <summary>
        /// Сохранение
        /// </summary>
        public Hashtable ToHashtable()
        {
            // Keys are 1-based, so the first line's values are stored under "line1.Name",
            // "line1.Color" and so on.
            Hashtable a = new Hashtable();
            a["linesCount"] = LineCount;
            a["separateWindow"] = SeparateWindow;
            for (int i = 1; i <= LineCount; i++)
            {
                a["line" + i + ".Name"] = m_lines[i - 1].name;
                a["line" + i + ".Color"] = m_lines[i - 1].color.ToArgb();
                a["line" + i + ".Style"] = m_lines[i - 1].style;
                a["line" + i + ".Width"] = m_lines[i - 1].width;
                a["line" + i + ".Symbol"] = m_lines[i - 1].symbol;
                a["line" + i + ".Visible"] = m_lines[i - 1].Visible;
            }
            return a;
        }

        /// <summary>
        /// Загрузка
        /// </summary>
        public void ApplyOptions(Hashtable options)
        {
            // LineCount is set first so that the list already has the lines the loop writes into.
            // Every key must be present with the exact type, or its cast fails.
            LineCount = (int)options["linesCount"];
            SeparateWindow = (bool)options["separateWindow"];
            for (int i = 1; i <= LineCount; i++)
            {
                m_lines[i - 1].name = (string)options["line" + i + ".Name"];
                m_lines[i - 1].color = Color.FromArgb((int)options["line" + i + ".Color"]);
                m_lines[i - 1].style = (int)options["line" + i + ".Style"];
                m_lines[i - 1].width = (int)options["line" + i + ".Width"];
                m_lines[i - 1].symbol = (int)options["line" + i + ".Symbol"];
                m_lines[i - 1].Visible = (bool)options["line" + i + ".Visible"];
            }
        }

        public void Dispose()
        {
            // Clears the lines, and the settings object holds no other resources.
            m_lines.Clear();
        }
        #endregion methods
    }
}
