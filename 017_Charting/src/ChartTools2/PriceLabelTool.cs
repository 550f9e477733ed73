/*
 * Defines a price label drawing tool whose property sheet is rebuilt from scratch rather than
 * extended. Properties puts three appearance rows first (border colour, font, and the fore/fill
 * colour pair). It then copies only the base rows whose group or group name passes a fixed filter,
 * so every other base row is dropped. callBack works the other way: it lets the base apply its
 * rows, then reads the three rows back by name into Color, m_font, ForeColor and FillColor.
 */
using System.Collections;
using com.TalnoNor.Trading.cache.Tools;

namespace ChartTools2
{
    public class PriceLabelTool : ColoredDrawingTool
    {
        public PriceLabelTool()
        {
            chartToolType = DataCacheToolToolType.PriceLabel;
            AllocatePoints(2);
        }

        public override int MaxPointsCount
        {
            get
            {
                return 1;
            }
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                ArrayList result = new ArrayList();
                // Colour rows carry a packed ARGB int, and callBack turns it back with
                // Color.FromArgb, so both sides must keep using that form.
                PropertyItem property = new PropertyItem("property.borderColor", Color.ToArgb(), 2, "property.appearance");
                property.SortIndex = 30;
                result.Add(property);
                property = new PropertyItem("Font", m_font, 26, "property.appearance");
                property.SortIndex = 40;
                result.Add(property);
                // The pair's first colour is the fore colour and its second is the fill colour;
                // callBack unpacks them in that same order.
                property = new PropertyItem("property.LabelColors", new ColorPair(ForeColor, FillColor), 183, "property.appearance");
                property.SortIndex = 50;
                result.Add(property);

                foreach (PropertyItem objectProperty in properties)
                {
                    // A base row survives only if it is in the points, hidden or visibility group,
                    // or carries one of the listed group names. For example, a base appearance row
                    // with any other name is left out of the sheet.
                    if (objectProperty.Group == "property.Points" || objectProperty.Group == "property.hidden" || objectProperty.GroupName == "Stick to period"
                        || objectProperty.GroupName == "Color"
                        || objectProperty.GroupName == "property.IsSyncActive" || objectProperty.GroupName == "IsBackground"
                        || objectProperty.Group == "property.Visibility"
                        || objectProperty.GroupName == "IsLockLocation")
                        result.Add(objectProperty);
                }
                return result;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            PropertyItem property = PropertyItem.Find(properties, "property.borderColor");
            // A missing row or a null value leaves the current border colour as it is.
            if (property != null && property.Value != null)
            {
                Color = System.Drawing.Color.FromArgb((int)property.Value);
            }
            property = PropertyItem.Find(properties, "Font");
            if (property != null)
            {
                m_font = (System.Drawing.Font)property.Value;
            }
            property = PropertyItem.Find(properties, "property.LabelColors");
            if (property != null && property.Value != null)
            {
                ColorPair colors = (ColorPair)property.Value;
                ForeColor = colors.FirstColor;
                FillColor = colors.SecondColor;
            }
        }

        #region Fields

        protected internal System.Drawing.Font m_font;

        #endregion
    }
}
