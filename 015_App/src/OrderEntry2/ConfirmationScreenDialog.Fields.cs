using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using LorbeVik.Cache.Orders;

namespace OrderEntry2
{
	/// <summary>
	/// The confirmation dialog's state, and the parts of the base message box under the names it gives
	/// them: its bottom panel, its first (OK) and second (Cancel) buttons, the "show next time" box
	/// and the button focused first.
	/// </summary>
	public partial class ConfirmationDialog<T>
	{
		private AdvancedControls.AdvancedPanel parameterPanel;
		// Field initializers: the base message box's constructor calls ThemeChanged, which walks both lists.
		private List<AdvancedLabel> nameLabels = new List<AdvancedLabel>();
		private List<AdvancedLabel> valueLabels = new List<AdvancedLabel>();
		private string commissionInfo;
		private Func<SortedDictionary<OrderConfirmationParameter, string>> orderParameters;

		private Panel bottomPanel => _bottomPanel;

		private MessageBoxOptions defaultButton
		{
			get { return _focusedButton; }
			set { _focusedButton = value; }
		}

		/// <summary>
		/// The dialog's caption, which the form (AdvancedForm) paints itself on its own background.
		/// </summary>
		private CaptionColors captionPanel => new CaptionColors(this);

		/// <summary>
		/// The caption's colours: its text colour is the form's custom caption brush (an Empty colour
		/// gives the theme's own); the caption has no background of its own (it is drawn on the
		/// form's), so the second colour has nothing to colour.
		/// </summary>
		private sealed class CaptionColors
		{
			private readonly ConfirmationDialog<T> owner;

			public CaptionColors(ConfirmationDialog<T> owner)
			{
				this.owner = owner;
			}

			public void SetColors(System.Drawing.Color textColor, System.Drawing.Color backColor)
			{
				owner.CustomForgroundBrush = textColor.IsEmpty ? null : new System.Drawing.SolidBrush(textColor);
				owner.Invalidate();
			}
		}
	}

	/// <summary>
	/// The drop-down's state and what each kind of selection tells it: the number of items, the
	/// number selected, the text of the one selected, and what a click on its button does.
	/// </summary>
	public abstract partial class SelectionDropDownControl
	{
		private string guidValue;
		private bool multiSelect;
		private bool showSelectAll;
		private bool mainClicked;
		private string allItemsText;
		private string noItemsText;
		private string itemsCheckedText;
		protected AdvancedButton mainButton;

		public bool AllowMultiSelect
		{
			get { return multiSelect; }
			set { multiSelect = value; }
		}

		protected bool IsDropDownOpen
		{
			get { return mainClicked; }
			set { mainClicked = value; }
		}

		/// <summary>
		/// Whether the drop-down list offers a search box.
		/// </summary>
		public bool ShowSearchBox { get; set; }

		public abstract int Count { get; }

		public abstract int SelectedCount { get; }

		public abstract bool IsAnyItemChecked { get; }

		public abstract string GetSelectedItemText();

		protected abstract void OnButtonClicked();
	}

	public partial class LeverageListControl
	{
		private AdvancedLabel leverageLabel;
		private AdvancedComboBox leverageComboBox;
		private System.ComponentModel.IContainer components;
	}

	public partial class LiveStreamsButton
	{
		private bool isLiveStreamActive;
	}
}
