/*
 * Supplies a text column that shows, for each row, the name of the counter currency of that row's
 * instrument. GetValue reads that name from the row, and FormatValue passes it to the base
 * formatting unchanged. Both methods first register their arguments and report progress through
 * the base class's debug calls.
 */
using System;
using PTLRuntime.NETScript;

namespace CCY
{
    public class CCY : NETColumn
    {
        public CCY()
        {
            this.PushMethodDump("CCY.CCY");
            this.OnDebug(9, 18, "CCY.CCY");
            Author = "";
            Comments = "";
            Company = "";
            Copyrights = "";
            base.DateOfCreation = "10.09.2018";
            ExpirationDate = 0L;
            Version = "";
            Password = "<password-hash>";
            base.ProjectName = "CCY";
            // Declares the column's values as text, which matches the string name that GetValue
            // returns.
            base.CustomColumnType = CustomColumnType.Text;
            base.CustomSortType = CustomSortType.Normal;
        }

        public override PanelType CurrentPanelType { get { return PanelType.Dynamic; } }

        public override object GetValue(Row row)
        {
            this.PushMethodDump("CCY.GetValue.Row");
            this.RegisterLocalVariable("row", () => row, __value => row = (Row) __value, "CCY.GetValue.Row");
            this.OnDebug(9, 68, "CCY.GetValue.Row");
            this.OnDebug(10, 71, "CCY.GetValue.Row");
            // A missing row yields null instead of a currency name, so the cell gets no value.
            if (row == null)
            {
                this.OnDebug(17, 72, "CCY.GetValue.Row");
                return null;
            }

            this.OnDebug(13, 74, "CCY.GetValue.Row");
            var instrument = row.Instrument;
            // The setter ignores any value it is given, so this registered variable can be read
            // but not reassigned.
            this.RegisterLocalVariable("instrument", () => instrument, __value => { }, "CCY.GetValue.Row");
            this.OnDebug(13, 75, "CCY.GetValue.Row");
            // A row without an instrument also yields null.
            if (instrument == null)
            {
                this.OnDebug(17, 76, "CCY.GetValue.Row");
                return null;
            }

            this.OnDebug(13, 78, "CCY.GetValue.Row");
            return instrument.CounterCurrency.Name;
        }

        public override string FormatValue(object value, Row row)
        {
            this.PushMethodDump("CCY.FormatValue.System.Object.Row");
            this.RegisterLocalVariable("row", () => row, __value => row = (Row) __value, "CCY.FormatValue.System.Object.Row");
            this.RegisterLocalVariable("value", () => value, __value => value = __value, "CCY.FormatValue.System.Object.Row");
            this.OnDebug(9, 85, "CCY.FormatValue.System.Object.Row");
            this.OnDebug(13, 86, "CCY.FormatValue.System.Object.Row");
            // No custom formatting is applied here, and the base class formats the value.
            return base.FormatValue(value, row);
        }
    }
}
