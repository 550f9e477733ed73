using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using com.TalnoNor.Trading.cache;
using ITableItem2;
using Resources;

namespace AccountImport
{
    /// <summary>
    /// What the importers (positions, basket orders, account operations) share: finding the column a
    /// header of the imported file names, the symbols a name stands for, and reading the cells' texts
    /// as numbers, yes/no, sides, product types and time intervals (current culture first, then the
    /// invariant one).
    /// </summary>
    public static class ColumnLookup
    {
        /// <summary>
        /// The index of the allowed column whose header (its text in the current language, or its key)
        /// is the given name, ignoring case and surrounding spaces; -1 when none is.
        /// </summary>
        public static int GetColumnIndex(object item, string columnName, List<int> allowedColumns)
        {
            ITableItem tableItem = item as ITableItem;
            if (tableItem == null || string.IsNullOrWhiteSpace(columnName) || allowedColumns == null)
                return -1;
            string name = columnName.Trim();
            foreach (int index in allowedColumns)
            {
                if (index < 0 || index >= tableItem.ColumnCount())
                    continue;
                ColumnParams column = tableItem.GetColumnParams(index);
                if (column == null || string.IsNullOrEmpty(column.HeaderKey))
                    continue;
                if (string.Equals(name, column.HeaderKey, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(name, Charting.Localization2.Translate(column.HeaderKey)?.Trim(), StringComparison.CurrentCultureIgnoreCase))
                    return index;
            }
            return -1;
        }

        /// <summary>The symbols (on every route) whose display name is the given name, ignoring case.</summary>
        public static List<IInstrument> FindInstruments(string displayName)
        {
            List<IInstrument> result = new List<IInstrument>();
            if (string.IsNullOrWhiteSpace(displayName))
                return result;
            App.DataSource.InstrumentCache cache = global::Charting.UserSession.Current?.GetInstrumentCache();
            if (cache == null)
                return result;
            string name = displayName.Trim();
            List<IInstrument> found = cache.SearchInstruments(null, System.Threading.CancellationToken.None, name);
            if (found != null)
                result.AddRange(found.Where(i => i != null && string.Equals(i.DisplayName, name, StringComparison.OrdinalIgnoreCase)));
            if (result.Count == 0)
            {
                IInstrument byName = cache.GetInstrumentByName(name, true);
                if (byName != null)
                    result.Add(byName);
            }
            return result;
        }

        public static bool TryParseDouble(string text, out double value)
        {
            value = 0.0;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            return double.TryParse(text.Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out value)
                || double.TryParse(text.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }

        public static bool TryParseInteger(string text, out int value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            return int.TryParse(text.Trim(), NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value)
                || int.TryParse(text.Trim(), NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>A whole, non-negative quantity (a number like "100.0" is taken as 100).</summary>
        public static bool TryParseQuantity(string text, out int value)
        {
            value = 0;
            double number;
            if (!TryParseDouble(text, out number) || number < 0 || number > int.MaxValue || Math.Abs(number - Math.Round(number)) > 1e-9)
                return false;
            value = (int)Math.Round(number);
            return true;
        }

        /// <summary>Yes/no as true/false, yes/no, on/off, 1/0 or y/n.</summary>
        public static bool TryParseBool(string text, out bool value)
        {
            value = false;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            switch (text.Trim().ToLowerInvariant())
            {
                case "true": case "yes": case "y": case "on": case "1":
                    value = true;
                    return true;
                case "false": case "no": case "n": case "off": case "0":
                    value = false;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The side code (10000 buy, 10001 sell) of buy/long/b or sell/short/s, or of the code itself.</summary>
        public static bool TryParseSide(string text, out int side)
        {
            side = 0;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            switch (text.Trim().ToLowerInvariant())
            {
                case "buy": case "long": case "b": case "10000":
                    side = 10000;
                    return true;
                case "sell": case "short": case "s": case "10001":
                    side = 10001;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>A product type by its name (or number), ignoring case.</summary>
        public static bool TryParseProductType(string text, out ProductType productType)
        {
            productType = default(ProductType);
            if (string.IsNullOrWhiteSpace(text))
                return false;
            return Enum.TryParse(text.Trim(), true, out productType) && Enum.IsDefined(typeof(ProductType), productType);
        }

        /// <summary>
        /// A time interval: its length (a whole number), optionally followed by a start time, separated
        /// by a space, ';' or '@' (e.g. "30" or "30@2024-05-01 09:30").
        /// </summary>
        public static bool TryParseTimeInterval(string text, out (int, DateTime?) interval)
        {
            interval = (0, null);
            if (string.IsNullOrWhiteSpace(text))
                return false;
            string[] parts = text.Trim().Split(new[] { '@', ';', ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            int length;
            if (!TryParseInteger(parts[0], out length) || length < 0)
                return false;
            DateTime? start = null;
            if (parts.Length > 1)
            {
                DateTime parsed;
                if (!DateTime.TryParse(parts[1].Trim(), CultureInfo.CurrentCulture, DateTimeStyles.None, out parsed)
                    && !DateTime.TryParse(parts[1].Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                    return false;
                start = parsed;
            }
            interval = (length, start);
            return true;
        }
    }
}
