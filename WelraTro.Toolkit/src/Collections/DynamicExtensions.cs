/*
 * Aggregates a loosely typed sequence (count, min, max, sum) by first choosing one common kind for
 * the whole sequence. Null and DBNull entries are dropped, and each remaining value is classified
 * by GetResultType. The largest DynamicTypes value among them wins. Min, Max and Count look the
 * winner up in DynamicMapping and convert every item with its ConvertFunc. DynamicSum switches on
 * the winner instead and handles only the numeric kinds. Both tables are filled once in the static
 * constructor and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WelraTro.Toolkit.Collections
{
  public static class DynamicExtensions
  {
    /// <summary>
    /// Maps a runtime type to its entry so GetResultType can classify a value; DynamicMapping maps
    /// the classification back to the same entry for conversion.
    /// </summary>
    private static readonly Dictionary<Type, DynamicInfo> TypeMapping = 
          new Dictionary<Type, DynamicInfo>();
    private static readonly Dictionary<DynamicTypes, DynamicInfo> DynamicMapping = 
          new Dictionary<DynamicTypes, DynamicInfo>();

    static DynamicExtensions()
    {
      // Each entry is registered under both its DynamicTypes key and its CLR type, so the two
      // tables share the same instance.
      DynamicInfo dynInfo;
      dynInfo = new DynamicInfo(DynamicTypes.Int, o => Convert.ToInt32(o), (sum, v) => Convert.ToInt32(sum) + (int)v);
      DynamicMapping.Add(DynamicTypes.Int, dynInfo);
      TypeMapping.Add(typeof(int), dynInfo);

      dynInfo = new DynamicInfo(DynamicTypes.Long, o => Convert.ToInt64(o), (sum, v) => Convert.ToInt64(sum) + (long)v);
      DynamicMapping.Add(DynamicTypes.Long, dynInfo);
      TypeMapping.Add(typeof(long), dynInfo);

      dynInfo = new DynamicInfo(DynamicTypes.Float, o => Convert.ToSingle(o, CultureInfo.InvariantCulture), (sum, v) => Convert.ToSingle(sum, CultureInfo.InvariantCulture) + (float)v);
      DynamicMapping.Add(DynamicTypes.Float, dynInfo);
      TypeMapping.Add(typeof(float), dynInfo);

      dynInfo = new DynamicInfo(DynamicTypes.Double, o => Convert.ToDouble(o, CultureInfo.InvariantCulture), (sum, v) => Convert.ToDouble(sum, CultureInfo.InvariantCulture) + (double)v);
      DynamicMapping.Add(DynamicTypes.Double, dynInfo);
      TypeMapping.Add(typeof(double), dynInfo);

      dynInfo = new DynamicInfo(DynamicTypes.Decimal, o => Convert.ToDecimal(o, CultureInfo.InvariantCulture), (sum, v) => Convert.ToDecimal(sum, CultureInfo.InvariantCulture) + (decimal)v);
      DynamicMapping.Add(DynamicTypes.Decimal, dynInfo);
      TypeMapping.Add(typeof(decimal), dynInfo);

      dynInfo = new DynamicInfo(DynamicTypes.DateTime, o => Convert.ToDateTime(o, CultureInfo.InvariantCulture), (sum, v) => (DateTime)v);
      DynamicMapping.Add(DynamicTypes.DateTime, dynInfo);
      TypeMapping.Add(typeof(DateTime), dynInfo);

      dynInfo = new DynamicInfo(DynamicTypes.String, o => o == null ? null : o.ToStringInvariant(), (sum, v) => v == null ? null : v.ToStringInvariant());
      DynamicMapping.Add(DynamicTypes.String, dynInfo);
      TypeMapping.Add(typeof(string), dynInfo);
    }

    public static object DynamicCount(this IEnumerable<object> values)
    {
      // A list with no non-null values, or with no mapped type, yields null from DynamicFunc; the
      // coalesce then counts the non-null values directly.
      return DynamicFunc(values, (list, func) => list.Count()) ?? values.NotNull().Count();
    }
    public static object DynamicMax(this IEnumerable<object> values)
    {
      // Items are converted to the chosen kind before comparison, so boxed values of one type are
      // compared rather than mixed ones.
      return DynamicFunc(values, (list, func) => list.Max(func));
    }
    public static object DynamicMin(this IEnumerable<object> values)
    {
      return DynamicFunc(values, (list, func) => list.Min(func));
    }
    private static object DynamicFunc(this IEnumerable<object> values, Func<IEnumerable<object>, Func<object, object>, object> func)
    {
      // Materialized once because the values are walked twice, once for classification and once
      // for the aggregate.
      var list = values.NotNull().ToArray();
      if (list.Length == 0) return null;

      // This takes the Max over enum values, so the winner depends on the order of the
      // DynamicTypes members; a value of an unmapped type classifies as Null.
      var resultType = list.Max(v => GetResultType(v));
      DynamicInfo dInfo;
      // If the winning kind has no entry, for example Null, null is returned and the caller picks
      // the fallback.
      if (!DynamicMapping.TryGetValue(resultType, out dInfo)) return null;

      return func(list, dInfo.ConvertFunc);
    }

    public static object DynamicSum(this IEnumerable<object> values)
    {
      var list = values.NotNull().ToArray();
      if (!list.Any()) return null;

      var type = list.Max(v => (int)GetResultType(v));
      switch (type)
      {
        // Enumerable.Sum over int and long is checked, so a total outside the range throws
        // OverflowException.
        case (int)DynamicTypes.Int: return list.Select(Convert.ToInt32).Sum();
        case (int)DynamicTypes.Long: return list.Select(Convert.ToInt64).Sum();
        case (int)DynamicTypes.Float: return list.Select(v => Convert.ToSingle(v, CultureInfo.InvariantCulture)).Sum();
        case (int)DynamicTypes.Double: return list.Select(v => Convert.ToDouble(v, CultureInfo.InvariantCulture)).Sum();
        case (int)DynamicTypes.Decimal: return list.Select(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture)).Sum();
      }

      // DateTime, String and any other kind have no sum, so they fall through to null.
      return null;
    }

    private static DynamicTypes GetResultType(object baseValue)
    {
      if (IsNull(baseValue)) return DynamicTypes.Null;

      var type = baseValue.GetType();
      // A numeric string is reclassified by its text, so "12" becomes long and "1.5" becomes
      // decimal, and it aggregates as a number rather than as a String.
      if (type == typeof(string) &&
          TypeUtils.IsNumeric(baseValue))
      {
        type = GetNumericType((string)baseValue);
      }

      DynamicInfo dInfo;
      return TypeMapping.TryGetValue(type, out dInfo)
        ? dInfo.Type
        : DynamicTypes.Null;
    }

    private static Type GetNumericType(string s)
    {
      // Any dot means decimal; text without one is taken as long, even if it would fit in an int.
      if (!s.Contains(".")) return typeof(long);
      return typeof(decimal);
    }

    private static IEnumerable<object> NotNull(this IEnumerable<object> values)
    {
      return values.Where(v => !IsNull(v));
    }

    public static bool IsNull(object obj)
    {
      // DBNull.Value is treated like null so that database nulls are skipped along with CLR nulls.
      return obj == null || obj == DBNull.Value;
    }

    /// <summary>
    /// Pairs a DynamicTypes kind with the conversion that turns an accepted input into that kind.
    /// </summary>
    private class DynamicInfo
    {
      private readonly int _intType;
      internal readonly DynamicTypes Type;
      internal readonly Func<object, object> ConvertFunc;
      private readonly Func<object, object, object> _sumFunc;

      internal DynamicInfo(DynamicTypes type, Func<object, object> convertFunc, Func<object, object, object> sumFunc)
      {
        _intType = (int) type;
        Type = type;
        ConvertFunc = convertFunc;
        _sumFunc = sumFunc;
      }
    }
  }
}
