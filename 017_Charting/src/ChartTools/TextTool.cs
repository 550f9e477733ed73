/*
 * A single-point text tool whose font, text and font color are published to the editor ahead of a
 * whitelist of base entries and read back in callBack. Its Color is an alias for BilletForeColor,
 * and setting ObjectDescription also replaces the displayed text, so the two stay in step.
 * ThemeChanged reloads the font and colors from the current theme.
 */
using System.Collections;
using System.Drawing;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using AppCore;
using App.Charts.Drawings;

namespace ChartTools
{
	public partial class TextTool : ChartDrawingTool
	{
		#region Свойства
		
		public override string ObjectDescription
		{
			get
			{
				return base.ObjectDescription;
			}
			set
			{
				base.ObjectDescription = value;
				// Only this setter copies into text; editing the text through callBack does not
				// change the description.
				text = value;
			}
		}

		
		public override Color Color
		{
			get
			{
				// Color reads and writes BilletForeColor, so the "Font Color" entry edits the
				// text's fore color, and subclasses see Color as that fore color.
				return BilletForeColor;
			}
			set
			{
				BilletForeColor = value;
			}
		}
		#endregion
		#region Конструктор
		
		public TextTool()
		{
			toolType = DataCacheToolToolType.Text;
			AllocatePoints(1);
			text = "Text";
		}
		#endregion
		#region SelectedObject Implementation
		
		public override int MaxPointsCount => 1;
		
		public override int MinPointsCount => 1;
		#endregion

		
		#region SelectedObject Implementation


		public override void ThemeChanged()
		{
			// Runs after the base handling and replaces any font, fore color and back color set
			// earlier, including values applied through callBack.
			base.ThemeChanged();
			font = ThemeProvider.ThemeManager().ChartConfig.Font_12px_regular;
			BilletForeColor = ThemeProvider.ThemeManager().ChartConfig.Chart_TextToolForeColor;
			textBackColor = ThemeProvider.ThemeManager().ChartConfig.Chart_TextToolBackColor;
		}

		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = base.Properties;
				ArrayList arrayList2 = new ArrayList();
				arrayList2.Add(new DynProperty("Font", font, 26, "property.appearance"));
				arrayList2.Add(new DynProperty("chart.tools.Text", text, 3, "property.appearance"));
				arrayList2.Add(new DynProperty("Font Color", Color.ToArgb(), 2, "property.appearance"));
				foreach (DynProperty label in arrayList)
				{
					if (label.Group == "property.Points" || label.Group == "property.hidden" || label.Name == "Stick to period" || label.Name == "IsBackground" || label.Name == "property.IsSyncActive" || label.Group == "property.Visibility" || label.Name == "IsLockLocation")
					{
						arrayList2.Add(label);
					}
				}
				return arrayList2;
			}
		}


		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			DynProperty propertyByName = DynProperty.FindProperty(properties, "Font");
			if (propertyByName != null)
			{
				font = (Font)propertyByName.Value;
			}
			propertyByName = DynProperty.FindProperty(properties, "Font Color");
			if (propertyByName != null)
			{
				Color = Color.FromArgb((int)propertyByName.Value);
			}
			propertyByName = DynProperty.FindProperty(properties, "chart.tools.Text");
			if (propertyByName != null)
			{
				text = (string)propertyByName.Value;
			}
		}
		#endregion
	}
}
