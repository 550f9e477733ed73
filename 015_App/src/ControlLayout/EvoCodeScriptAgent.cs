/*
 * Holds the inputs for laying out a bar of buttons and labels, and works out where a value control
 * sits next to its label. ButtonBarInfo bundles a property list, a settings source and a FormMode;
 * its header, footer, size and label settings are filled in after construction.
 * LabelLayoutSettings supplies spacing defaults and the value-position arithmetic.
 */
namespace ControlLayout
{
	public partial class ButtonBarInfo
	{
		public System.Collections.ArrayList Properties;

		public AppPaths.ISettingsGroup Source;

		public object Owner;

		public FormMode ButtonLayout;

		public string HeaderText;

		public string FooterText;

		public bool ShowHeader;

		public bool ShowFooter;

		public bool IsExpanded;

		public System.Collections.Generic.List<com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton> AdvancedButtons;

		public System.Nullable<System.Drawing.Size> PreferredSize;

		public LabelLayoutSettings LabelSettings;

		public bool IsUnset
		{
			get
			{
				// The object cast forces a reference null check on the interface-typed Source.
				return Properties == null || (object)Source == null;
			}
		}

		/// <summary>
		/// Arguments are not checked, so IsUnset can already be true right after construction.
		/// </summary>
		public ButtonBarInfo(System.Collections.ArrayList properties, AppPaths.ISettingsGroup caller, FormMode buttons)
		{
			Properties = properties;
			Source = caller;
			ButtonLayout = buttons;
			HeaderText = null;
			FooterText = null;
			ShowHeader = false;
			ShowFooter = false;
			IsExpanded = false;
			Owner = null;
			AdvancedButtons = null;
			PreferredSize = null;
			LabelSettings = null;
		}
	}

	public class LabelLayoutSettings
	{
		public System.Nullable<int> OffsetX;

		public System.Nullable<int> OffsetY;

		public System.Nullable<int> MaxWidth;

		public System.Windows.Forms.AnchorStyles Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;

		public bool IsCompact;

		public int Spacing;

		public int RowIndex;

		public LayoutMode LabelPosition = LayoutMode.Left;

		public int DefaultWidth = 200;

		public int RowHeight = 25;

		public int LabelGap = 5;

		public int ColumnCount;

		public bool LabelAbove = true;

		public bool IsReadOnly;

		public bool IsRequired;

		/// <summary>
		/// Each read builds a fresh instance, so changing one caller's copy never affects
		/// another's.
		/// </summary>
		public static LabelLayoutSettings Default
		{
			get
			{
				return new LabelLayoutSettings();
			}
		}

		/// <summary>
		/// With the label on top or bottom, the value shares the label's x and width is ignored;
		/// otherwise it starts just past the middle, e.g. width 200 gives 105.
		/// </summary>
		public int GetValueX(int width, int labelX)
		{
			if (LabelPosition == LayoutMode.Top || LabelPosition == LayoutMode.Bottom)
			{
				return labelX;
			}
			return width / 2 + 5;
		}

		/// <summary>
		/// For a label above, the value goes below it (labelY 10, height 20 gives 30); in every
		/// other case it shares the label's row.
		/// </summary>
		public int GetValueY(int labelY, int labelHeight)
		{
			if (LabelPosition == LayoutMode.Top || LabelPosition == LayoutMode.Bottom)
			{
				if (!LabelAbove)
				{
					return labelY;
				}
				return labelY + labelHeight;
			}
			return labelY;
		}
	}
}
