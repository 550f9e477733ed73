/*
 * Sets up a condition column whose values are strings. Column 1 gets editor kind 3 with
 * AllowedSources as its combo items, other indexes use the base style, and the operators offered
 * are Equal, NotEqual, Contains and NotContains.
 */
namespace App.Grid {
    using com.TalnoNor.Trading.gui.panel;
    using com.TalnoNor.Trading.util;
    using GridCellEditors;
    using System;
    using System.Collections.Generic;

    public class ColumnConditionString : ConditionColumnBase<string>
    {
        /// <summary>
        /// Starts empty, and editors built by GetColumnStyle are given this same list instance
        /// rather than a copy.
        /// </summary>
        public List<string> AllowedSources;

        public ColumnConditionString(List<Condition<string>> conditions) : base(conditions)
        {
            AllowedSources = new List<string>();
            iub = "property.MarketDepth.SourceCondition";
        }

        public override CellEditorFactory GetColumnStyle(int columnIndex)
        {
            CellEditorFactory editor = new CellEditorFactory();
            if (columnIndex == 1)
            {
                editor.EditorKind = 3;
                editor.ComboItems = AllowedSources;
                return editor;
            }
            return base.GetColumnStyle(columnIndex);
        }

        protected override void LoadComboItems()
        {
            iud = new List<object> {
                new Utils.ComboItem(Utils.__n165b2b600463cf86a4c883c2(ComparingSymbols.Equal), ComparingSymbols.Equal),
                new Utils.ComboItem(Utils.__n165b2b600463cf86a4c883c2(ComparingSymbols.NotEqual), ComparingSymbols.NotEqual),
                new Utils.ComboItem(Utils.__n165b2b600463cf86a4c883c2(ComparingSymbols.Contains), ComparingSymbols.Contains),
                new Utils.ComboItem(Utils.__n165b2b600463cf86a4c883c2(ComparingSymbols.NotContains), ComparingSymbols.NotContains)
            };
        }

        protected override Condition<string> CreateDefaultCondition()
        {
            // A new row starts with an empty value and Equal, drawn black on red by the Condition
            // constructor.
            return new Condition<string>("", ComparingSymbols.Equal);
        }
    }
}
