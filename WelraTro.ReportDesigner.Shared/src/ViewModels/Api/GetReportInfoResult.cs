/*
 * Report details returned to the designer: name, image bytes, password, company name, table source
 * names, the dictionary and its list, parameters with their values, model id and period attribute.
 * StagingId and StagingDefinitionIsUpdated are nullable, so a missing value stays distinct from an
 * empty Guid or from false.
 */
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;
using System;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
   public class GetReportInfoResult
   {
      public string Name { get; set; }
      public byte[] Image { get; set; }
      public string Password { get; set; }
      public string CompanyName { get; set; }
      public string[] TableSourceNames { get; set; }
      public string Dictionary { get; set; }
      public TermDictionaryViewCollection Dictionaries { get; set; }

      public ParameterCollection Parameters { get; set; }
      public ParameterValueCollection ParameterValues { get; set; }
      public System.Guid ModelId { get; set; }
      public AttributeInfo PeriodDimension { get; set; }
      public Guid? StagingId { get; set; }

      public bool? StagingDefinitionIsUpdated { get; set; }
   }
}
