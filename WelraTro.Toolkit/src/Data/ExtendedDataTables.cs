/*
 * Builds a LiteDataTable from a sequence of rows using column definitions registered in advance.
 * CreateColumn adds a column and its value picker at the same position, so column i is filled by
 * picker i. Fill in each subclass calls GetTable, which runs Prepare once per row to cache per-row
 * values. GetTable then runs every picker against the row and finally rescales the SparkPercentage
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Toolkit.Data
{
  public class DetailedTable : LiteDataTable
  {
    public int Offset { get; set; }
    public int RowCount { get; set; }
    public string[] KeyColumns { get; set; }
  }

  public abstract class BaseDataTable<TFunc, TRow>
  {
    /// <summary>
    /// There is one table per instance: a second Fill appends to the same rows and returns the same
    /// object.
    /// </summary>
    private readonly LiteDataTable _table = new LiteDataTable();
    protected readonly List<TFunc> _elementPicker = new List<TFunc>();

    public void CreateColumn(string name, TFunc getElement, Type dataType = null, string caption = null)
    {
      _table.Columns.Add(name, dataType, caption);
      _elementPicker.Add(getElement);
    }

    protected LiteDataTable GetTable(IEnumerable<TRow> rows, Func<TFunc, TRow, object> func)
    {
      _table.Rows.AddRange(
        rows.Select(row => GetRow(func, row).ToArray()));

      Normalize();

      return _table;
    }

    private void Normalize()
    {
      for (var i = 0; i < _table.Columns.Count; i++)
      {
        if (typeof (SparkPercentage).IsAssignableFrom(_table.Columns[i].DataType))
        {
          var maxValue = _table.Rows
            .Select(row => row[i])
            .OfType<SparkPercentage>()
            .DefaultIfEmpty().Max(v => v == null ? 0 : v.Value);

          // Factor is set to the reciprocal of the column maximum, so values 2, 4 and 8 get factor
          // 0.125 and the largest scales to 1. With no positive maximum the factors are left
          // untouched.
          if (maxValue > 0)
          {
            foreach (var row in _table.Rows)
            {
              if (row[i] is SparkPercentage)
              {
                (row[i] as SparkPercentage).Factor = 1.0/maxValue;
              }
            }
          }
        }
      }
    }

    private IEnumerable<object> GetRow(Func<TFunc, TRow, object> func, TRow row)
    {
      // Prepare must run before the pickers. The caller's ToArray evaluates this lazy Select right
      // away, so the cached values still belong to this row.
      Prepare(row);
      return _elementPicker.Select(picker => func(picker, row));
    }

    protected virtual void Prepare(TRow row) {}
  }

  public class ExtendedDataTable<TRow> : BaseDataTable<Func<TRow, object>, TRow>
  {
    public LiteDataTable Fill(IEnumerable<TRow> rows)
    {
      return GetTable(rows, (fct, row) => fct(row));
    }
  }

  public class ExtendedDataTable<TRow, T1> : BaseDataTable<Func<TRow, T1, object>, TRow>
  {
    private T1 _c1;
    private Func<TRow, T1> _convert1;

    public LiteDataTable Fill(IEnumerable<TRow> rows, Func<TRow, T1> convert1)
    {
      _convert1 = convert1;

      return GetTable(rows, (fct, row) => fct(row, _c1));
    }

    protected override void Prepare(TRow row)
    {
      // Computed once per row and shared by every column picker, rather than once per cell.
      _c1 = _convert1(row);
    }
  }

  public class ExtendedDataTable<TRow, T1, T2> : BaseDataTable<Func<TRow, T1, T2, object>, TRow>
  {
    private T1 _c1;
    private T2 _c2;
    private Func<TRow, T1> _convert1;
    private Func<TRow, T2> _convert2;

    public LiteDataTable Fill(IEnumerable<TRow> rows, Func<TRow, T1> convert1, Func<TRow, T2> convert2)
    {
      _convert1 = convert1;
      _convert2 = convert2;

      return GetTable(rows, (fct, row) => fct(row, _c1, _c2));
    }

    protected override void Prepare(TRow row)
    {
      _c1 = _convert1(row);
      _c2 = _convert2(row);
    }
  }
}
