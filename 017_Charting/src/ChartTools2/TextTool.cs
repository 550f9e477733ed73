/*
 * Defines a one-point text annotation that keeps its string, font and colours on the tool. The
 * text reaches m_Text in three ways: the constructor default, the ObjectDescription setter and the
 * text row applied by callBack. Color is redirected to ForeColor, so base code that reads or
 * writes the tool colour works on the text colour. ThemeChanged resets the font and both colours
 * from the active theme. The property sheet exposes font, text and colour ahead of a filtered
 * subset of the base rows.
 */
using System;
using System.Collections;
using com.TalnoNor.Trading.cache.Tools;
using ChartTools;

namespace ChartTools2
{
    // The chart's UI context, not the global one of the panels.
    using AppContext2 = AppHost.AppContext2;

    public partial class TextTool : DrawingTool
    {
        public TextTool()
        {
            chartToolType = DataCacheToolToolType.Text;
            AllocatePoints(1);
            m_Text = "Text";
        }

        public override string ObjectDescription
        {
            get
            {
                return base.ObjectDescription;
            }
            set
            {
                base.ObjectDescription = value;
                // Setting the description also replaces the shown text, but the text row in
                // callBack changes only m_Text and leaves ObjectDescription as it was.
                m_Text = value;
            }
        }

        public override System.Drawing.Color Color
        {
            get
            {
                // Reads and writes of Color go to ForeColor, so the "Font Color" row and the base
                // colour are the same value.
                return ForeColor;
            }
            set
            {
                ForeColor = value;
            }
        }

        public override int MaxPointsCount
        {
            get
            {
                return 1;
            }
        }

        public override int MinPointsCount
        {
            get
            {
                return 1;
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // A theme change overwrites any font and colours chosen earlier through the property
            // sheet.
            m_font = AppContext2.GetInstance().FontList.Chart_General;
            ForeColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_TextToolForeColor;
            m_TextbackColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_TextToolBackColor;
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                ArrayList result = new ArrayList();
                result.Add(new PropertyItem("Font", m_font, 26, "property.appearance"));
                result.Add(new PropertyItem("chart.tools.Text", m_Text, 3, "property.appearance"));
                // The colour row carries a packed ARGB int, which callBack unpacks with
                // Color.FromArgb and passes through the Color override above.
                result.Add(new PropertyItem("Font Color", this.Color.ToArgb(), 2, "property.appearance"));
                foreach (PropertyItem property in properties)
                {
                    // Base rows outside the points, hidden and visibility groups, and outside the
                    // listed group names, are left off the sheet.
                    if (property.Group == "property.Points" || property.Group == "property.hidden" || property.GroupName == "Stick to period" || property.GroupName == "IsBackground"
                        || property.GroupName == "property.IsSyncActive" || property.Group == "property.Visibility"
                        || property.GroupName == "IsLockLocation")
                        result.Add(property);
                }
                return result;
            }
        }
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            PropertyItem property = PropertyItem.Find(properties, "Font");
            if (property != null)
            {
                m_font = (System.Drawing.Font)property.Value;
            }
            property = PropertyItem.Find(properties, "Font Color");
            if (property != null)
            {
                this.Color = System.Drawing.Color.FromArgb((int)property.Value);
            }
            property = PropertyItem.Find(properties, "chart.tools.Text");
            if (property != null)
            {
                // The cast requires a string value; a null value sets m_Text to null.
                m_Text = (System.String)property.Value;
            }

        }

        #region Fields

        /// <summary>
        /// The font is kept in textFont, so reading or assigning m_font works directly on that
        /// field.
        /// </summary>
        protected internal System.Drawing.Font m_font { get { return textFont; } set { textFont = value; } }
        /// <summary>The colour behind the text (the theme's, or the edit box's back colour).</summary>
        protected internal System.Drawing.Color m_TextbackColor;
        public System.Drawing.Color BackgroundColor => m_TextbackColor;
        public string Text { get { return m_Text; } set { m_Text = value; } }
        protected internal string m_Text;

        #endregion
    }
}
