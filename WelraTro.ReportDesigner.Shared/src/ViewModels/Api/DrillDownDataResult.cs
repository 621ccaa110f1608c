/*
 * Tabular drill-down data: each column has a name, a .NET type and extra properties, and each row
 * is an object array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
   public class DrillDownDataResult
   {
      public IEnumerable<DrillDownColumn> Columns { get; set; }
      public List<Object[]> Rows { get; set; }
   }

   /// <summary>
   /// The debugger shows the name and the type name, for example Amount(Decimal).
   /// </summary>
   [DebuggerDisplay("{Name}({DataType.Name})")]
   public class DrillDownColumn
   {
      public string Name { get; set; }
      public Hashtable ExtendedProperties { get; set; }
      public Type DataType { get; set; }
   }
}
