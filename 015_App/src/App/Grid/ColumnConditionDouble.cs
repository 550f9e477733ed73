/*
 * Sets up a condition column whose values are doubles. It passes the conditions to the base class
 * and sets iub to a property key, gives column 1 its own editor and leaves every other index to
 * the base class, offers six comparison operators as combo items, and creates the default
 * condition for new rows.
 */
namespace App.Grid {
    using com.TalnoNor.Trading.gui.panel;
    using com.TalnoNor.Trading.util;
    using GridCellEditors;
    using System.Collections.Generic;

    public class ColumnConditionDouble : ConditionColumnBase<double>
    {
        public ColumnConditionDouble(List<Condition<double>> conditions) : base(conditions)
        {
            iub = "property.MarketDepth.VolumeCondition";
        }

        public override CellEditorFactory GetColumnStyle(int columnIndex)
        {
            CellEditorFactory editor = new CellEditorFactory();
            // Column 1 gets editor kind 1 with two decimal places and a step of 0.01.
            if (columnIndex == 1)
            {
                editor.EditorKind = 1;
                editor.DecimalPlaces = 2;
                editor.Increment = 0.01M;
                return editor;
            }
            return base.GetColumnStyle(columnIndex);
        }

        protected override void LoadComboItems()
        {
            // Each ComboItem pairs the text from a Utils call with the ComparingSymbols value it
            // selects.
            iud = new List<object> {
                new Utils.ComboItem(Utils.__n165b2b600463cf86a4c883c2(ComparingSymbols.Equal), ComparingSymbols.Equal),
                new Utils.ComboItem(Utils.__n165b2b600463cf86a4c883c2(ComparingSymbols.NotEqual), ComparingSymbols.NotEqual),
                new Utils.ComboItem(Utils.__n165b2b600463cf86a4c883c2(ComparingSymbols.LessOrEqual), ComparingSymbols.LessOrEqual),
                new Utils.ComboItem(Utils.__n165b2b600463cf86a4c883c2(ComparingSymbols.GreaterOrEqual), ComparingSymbols.GreaterOrEqual),
                new Utils.ComboItem(Utils.__n165b2b600463cf86a4c883c2(ComparingSymbols.Less), ComparingSymbols.Less),
                new Utils.ComboItem(Utils.__n165b2b600463cf86a4c883c2(ComparingSymbols.Greater), ComparingSymbols.Greater)
            };
        }

        protected override Condition<double> CreateDefaultCondition()
        {
            // A new row reads value <= 10.0, with the black text on red background that the
            // Condition constructor assigns.
            return new Condition<double>(10.0, ComparingSymbols.LessOrEqual);
        }
    }
}
