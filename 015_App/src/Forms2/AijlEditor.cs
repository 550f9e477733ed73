using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using ActiveTradeManager = Charting.ActiveTradeManager;

namespace Forms2
{
	/// <summary>
	/// The settings form's order validity (field type 193, a Charting.OrderExpiry: the time in force and, for a
	/// good-till-date / good-till-time order, when it expires): a list of the times in force the terminal knows
	/// (ActiveTradeManager.TifCodes, each shown by its name looked up under KeyPrefix) and the expiry picker beside it,
	/// which takes part only for the dated ones. Every change is reported through ValueChanged; EditorValue is the
	/// edited validity.
	/// </summary>
	public class AijlEditor : UserControl
	{
		private const int ListWidth = 120;

		private readonly ComboBox tifList;
		private readonly AdvancedDateTimePicker expiryPicker;
		private string keyPrefix = "property";

		public event EventHandler ValueChanged;

		public AijlEditor(ChartStyles.PropertyItem prop)
		{
			tifList = new ComboBox { Dock = DockStyle.Left, Width = ListWidth, DropDownStyle = ComboBoxStyle.DropDownList };
			expiryPicker = new AdvancedDateTimePicker { Dock = DockStyle.Fill };
			Controls.Add(expiryPicker);
			Controls.Add(tifList);
			Height = tifList.Height;
			FillTifList();

			Charting.OrderExpiry value = prop?.Value as Charting.OrderExpiry;
			int index = value == null ? -1 : Array.IndexOf(ActiveTradeManager.TifCodes, value.timeInForce);
			tifList.SelectedIndex = index >= 0 ? index : (tifList.Items.Count > 0 ? 0 : -1);
			if (value != null && value.expiresAt != DateTime.MinValue)
			{
				expiryPicker.Value = value.expiresAt;
			}
			UpdateExpiryState();
			tifList.SelectedIndexChanged += (sender, e) => { UpdateExpiryState(); RaiseValueChanged(); };
			expiryPicker.ValueChanged += (sender, e) => RaiseValueChanged();
		}

		/// <summary>The localization prefix the times in force are named under ("prefix.name").</summary>
		public string KeyPrefix
		{
			get { return keyPrefix; }
			set
			{
				keyPrefix = value;
				int selected = tifList.SelectedIndex;
				FillTifList();
				tifList.SelectedIndex = selected < tifList.Items.Count ? selected : -1;
			}
		}

		public Charting.OrderExpiry EditorValue
		{
			get
			{
				int tif = SelectedTif();
				return new Charting.OrderExpiry(tif, IsDated(tif) ? expiryPicker.Value : DateTime.MinValue);
			}
		}

		private void FillTifList()
		{
			tifList.Items.Clear();
			if (ActiveTradeManager.TifCodes == null)
			{
				return;
			}
			foreach (int code in ActiveTradeManager.TifCodes)
			{
				tifList.Items.Add(Charting.Localization2.Translate(keyPrefix + "." + ActiveTradeManager.GetTifName(code)));
			}
		}

		private int SelectedTif()
		{
			int index = tifList.SelectedIndex;
			return index >= 0 && ActiveTradeManager.TifCodes != null && index < ActiveTradeManager.TifCodes.Length
				? ActiveTradeManager.TifCodes[index]
				: ActiveTradeManager.UnsupportedTifCode;
		}

		private static bool IsDated(int tif)
		{
			return tif == ActiveTradeManager.GtdTifCode || tif == ActiveTradeManager.GttTifCode;
		}

		private void UpdateExpiryState()
		{
			expiryPicker.Enabled = IsDated(SelectedTif());
		}

		private void RaiseValueChanged()
		{
			ValueChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
