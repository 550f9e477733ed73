/*
 * Binds a table column to one output line of an indicator through the IndicatorLineInfo held in
 * its columnScript. The column removes HeaderText from its property list and adds an Edit button
 * when the indicator has editable properties. It saves indicatorId, lineIndex and the tooltip to
 * XML and restores them. After an edit, the indicator is recalculated in the background, and back
 * on the UI thread the headers of the owning table's columns for the same indicator are rebuilt in
 * the "name_N" form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using System.Xml;
namespace QuickTables
{
	internal class IndicatorColumn : TableColumn
	{
		public IndicatorColumn(ICellRenderer table) : base(table)
		{
		}
		/// <summary>
		/// HeaderText is removed because ApplyIndicatorToColumns rebuilds the header from the
		/// indicator name.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				ArrayList properties = base.Properties;
				DynProperty propertyByName = DynProperty.FindProperty(properties, "HeaderText");
				if (propertyByName != null)
				{
					properties.Remove(propertyByName);
				}
				return properties;
			}
		}
		/// <summary>
		/// The Edit button is added only when the indicator has a non-empty name and at least one
		/// property; a missing indicator makes the null-conditional comparison false, which yields
		/// an empty list.
		/// </summary>
		protected override ArrayList ProperiesCustom
		{
			get
			{
				ArrayList arrayList = new ArrayList();
				string text = null;
				bool flag = false;
				if (this.columnScript.GetData() is Orders2.IndicatorLineInfo)
				{
					Orders2.IndicatorLineInfo lineInfo = (Orders2.IndicatorLineInfo)this.columnScript.GetData();
					text = lineInfo.Indicators.GetIndicatorName(lineInfo.IndicatorId);
					if (lineInfo.Indicators.GetIndicator(lineInfo.IndicatorId)?.Properties.Count > 0)
					{
						flag = true;
					}
				}
				if (flag && !string.IsNullOrEmpty(text))
				{
					Localization.ActionButton button = new Localization.ActionButton("Edit...", new EventHandler(this.OnEditScript));
					DynProperty value = new DynProperty(text, button, 202, "property.appearance");
					value.SeparatorGroup = "#0#" + Localization.Localizer.GetString("property.columnScriptSeparatorGroup");
					arrayList.Add(value);
				}
				return arrayList;
			}
		}
		public override void AddCustomXmlSettings(XmlElement columnElement)
		{
			base.AddCustomXmlSettings(columnElement);
			if (this.columnScript.GetData() is Orders2.IndicatorLineInfo)
			{
				Orders2.IndicatorLineInfo lineInfo = (Orders2.IndicatorLineInfo)this.columnScript.GetData();
				// These attribute names must match the ones ApplyCustomXmlSettings reads back.
				columnElement.SetAttribute("indicatorId", lineInfo.IndicatorId.ToString());
				columnElement.SetAttribute("lineIndex", lineInfo.LineIndex.ToString());
			}
			columnElement.SetAttribute("TooltipText", this.ToolTipText);
		}
		/// <summary>
		/// Always replaces columnScript with a new script; a missing or unparsable attribute leaves
		/// that IndicatorLineInfo field at its default.
		/// </summary>
		public override void ApplyCustomXmlSettings(XmlNode columnNode)
		{
			base.ApplyCustomXmlSettings(columnNode);
			Orders2.ColumnScript script = new Orders2.ColumnScript();
			Orders2.IndicatorLineInfo lineInfo = new Orders2.IndicatorLineInfo();
			int num = -1;
			XmlAttribute xmlAttribute = (XmlAttribute)columnNode.Attributes.GetNamedItem("indicatorId");
			if (xmlAttribute != null && int.TryParse(xmlAttribute.Value, out num))
			{
				lineInfo.IndicatorId = num;
			}
			xmlAttribute = (XmlAttribute)columnNode.Attributes.GetNamedItem("lineIndex");
			if (xmlAttribute != null && int.TryParse(xmlAttribute.Value, out num))
			{
				lineInfo.LineIndex = num;
			}
			xmlAttribute = (XmlAttribute)columnNode.Attributes.GetNamedItem("TooltipText");
			if (xmlAttribute != null)
			{
				this.ToolTipText = xmlAttribute.Value;
			}
			script.SetData(lineInfo);
			this.columnScript = script;
		}
		private void OnEditScript(object sender, EventArgs e)
		{
			if (this.columnScript == null || !(this.columnScript.GetData() is Orders2.IndicatorLineInfo))
			{
				return;
			}
			Orders2.IndicatorLineInfo lineInfo = (Orders2.IndicatorLineInfo)this.columnScript.GetData();
			Orders2.IndicatorCollection indicators = lineInfo.Indicators;
			int indicatorId = lineInfo.IndicatorId;
			Orders2.IndicatorItem indicatorItem = indicators.GetIndicator(indicatorId);
			if (indicatorItem == null)
			{
				return;
			}
			// Because of short-circuit evaluation, ApplyInputs runs only after the dialog returns
			// true, and a false result from either step skips recalculation.
			if (!Ui3.ActionDispatcher.ShowDialog(new Ui2.ColumnsDialogRequest(indicatorItem.Properties, indicatorItem, Ui2.ColumnsDialogKind.Default)
			{
				IsModal = true
			}) || !((Orders2.InputVariableHelper)indicatorItem.GetScriptHelper()).ApplyInputs())
			{
				return;
			}
			// Recalculate runs on the thread pool. The continuation runs only if it completes
			// successfully, and it runs on the captured synchronization context, so a fault or
			// cancellation skips the header rebuild.
			Task.Factory.StartNew(new Action(() => indicatorItem.Recalculate())).ContinueWith(t => this.RecalculateIndicator(sender, indicatorItem), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
		}
		private void RecalculateIndicator(object sender, Orders2.IndicatorItem indicatorItem)
		{
			// If the owner is not a QuickTable2, the cast yields null and nothing is renamed.
			IndicatorColumn.ApplyIndicatorToColumns(this.ownerTable as QuickTable2, indicatorItem);
			if (sender is Control)
			{
				// The sender control's PropertyTag, when present, is used to refresh the property
				// display after recalculation.
				Ui3.PropertyTag tag = ((Control)sender).Tag as Ui3.PropertyTag;
				if (tag != null)
				{
					Ui3.ActionDispatcher.RefreshProperty(tag);
				}
			}
		}
		private static void ApplyIndicatorToColumns(QuickTable2 quickTable, Orders2.IndicatorItem indicatorItem)
		{
			if (quickTable == null || quickTable.tableColumns == null)
			{
				return;
			}
			List<TableColumn> list = new List<TableColumn>();
			// Only rows whose item is a CheckBoxRowItem tagged with a TableColumn of this
			// indicator are collected.
			foreach (TreeRow row in quickTable.Rows)
			{
				TableColumn column = (row.Item as NetTrader.CheckBoxRowItem)?.Tag as TableColumn;
				if (column != null && IndicatorColumn.IsColumnForIndicator(column, indicatorItem.GetId()))
				{
					list.Add(column);
				}
			}
			IndicatorColumn.ApplyIndicatorToColumns(list, indicatorItem);
		}
		public static void ApplyIndicatorToColumns(List<TableColumn> columns, Orders2.IndicatorItem indicatorItem)
		{
			foreach (TableColumn column in columns)
			{
				int num;
				// Only headers in the "name_N" form are renamed, and N is kept. For example,
				// "MA_2" becomes "<new name>_2". A new name that contains '_' produces a header
				// that TryParseColumnName rejects on the next pass.
				if (IndicatorColumn.TryParseColumnName(column.HeaderText, out num))
				{
					column.HeaderText = IndicatorColumn.BuildColumnName(((Orders2.InputVariableHelper)indicatorItem.GetScriptHelper()).GetName(), num);
					column.ToolTipText = string.Format("{0}: {1}", Localization.Localizer.GetString("chart.menu.PlateIndicator.Indicator"), ((Orders2.InputVariableHelper)indicatorItem.GetScriptHelper()).GetName());
				}
			}
		}
		/// <summary>
		/// lineIndex is zero-based and shown one-based: "MA" with lineIndex 0 gives "MA_1".
		/// </summary>
		public static string BuildColumnName(string indicatorName, int lineIndex)
		{
			return string.Format("{0}{1}{2}", indicatorName, '_', lineIndex + 1);
		}
		/// <summary>
		/// Inverse of BuildColumnName. "MA_1" gives true with lineIndex 0. "My_MA_1" splits into
		/// three parts and gives false with -1. "MA_x" gives false with lineIndex 0, because a
		/// failed TryParse sets it to 0.
		/// </summary>
		public static bool TryParseColumnName(string columnName, out int lineIndex)
		{
			lineIndex = -1;
			string[] array = columnName.Split(new char[]
			{
				'_'
			});
			if (array.Length != 2)
			{
				return false;
			}
			if (int.TryParse(array[1], out lineIndex))
			{
				lineIndex = lineIndex - 1;
				return true;
			}
			return false;
		}
		/// <summary>
		/// A null column, a null script or data that is not IndicatorLineInfo gives false.
		/// </summary>
		public static bool IsColumnForIndicator(TableColumn column, int indicatorId)
		{
			Orders2.IndicatorLineInfo lineInfo = column?.columnScript?.GetData() as Orders2.IndicatorLineInfo;
			return lineInfo != null && lineInfo.IndicatorId == indicatorId;
		}
	}
}
