/*
 * Read-only view of a named table whose Row objects are built once, at construction, from items
 * and column names. The static lookups hand off to cb.brc and return arrays of tables. The lookup
 * by panel type first gets table names, skips null or empty ones, and joins the tables found for
 * each name. Rows are read by index within zero to RowsCount minus one.
 */
using System;
using System.Collections.Generic;

namespace Runtime.Script 
{
  [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
  internal sealed class Table
  {
    private int count;
    private Row[] rows;
    private string name;

    public static Table[] GetAllTables() => cb.brc.adhe();
    public static Table[] GetTablesByName(string name) {
      if (name == null)
        throw new ArgumentNullException(nameof (name), "cannot be null");
      return cb.brc.adhf(name);
    }

    public static Table[] GetTablesByType(PanelType type) {
      List<Table> t_tables = new List<Table>();
      foreach (var t_tablename in cb.brc.adhh(type))  {
        if (!String.IsNullOrEmpty(t_tablename)) {
          // One name can yield several tables, so the results are appended as a range and the
          // returned array may hold more tables than there were names.
          t_tables.AddRange(cb.brc.adhg(t_tablename));
        }
      }
      return t_tables.ToArray();
    }

    internal Table(string name, cb.bqz[] items, string[] columns)
    {
      this.name = name; count = items.Length; rows = new Row[count];
      // Each Row is built with the same column list and false as its third argument.
      for (int l_i = 0; l_i != count; ++l_i) rows[l_i] = new Row(items[l_i], columns, false);
    }

    public int RowsCount => count;

    public Row GetRow(int rowIndex)
    {
      if (rowIndex < 0 || rowIndex >= count)
        throw new ArgumentOutOfRangeException(nameof (rowIndex), rowIndex, "should be non-negative and smaller than RowsCount");
      return rows[rowIndex];
    }

    public string Name => name;
  }
}
