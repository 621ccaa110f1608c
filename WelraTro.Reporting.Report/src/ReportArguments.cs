/*
 * Defines request and response shapes for report operations. These cover fetching a definition by
 * library and report id, exporting a report to bytes, importing bytes under a name and type,
 * saving a draft with its engine version, and saving a definition. Exports, imports and draft
 * saves carry a HasMacros flag alongside the bytes. Results report their outcome either through a
 * ValidationResult or through IsValid plus a Message.
 */
namespace WelraTro.Reporting.Report
{
    using System;
    using WelraTro.Validation;

    public class GetReportDefinitionArguments
    {
        public Guid LibraryId { get; set; }

        public Guid ReportId { get; set; }
    }

    public class ExportReportArguments
    {
        public Guid ReportId { get; set; }
    }

    public class ExportReportResult
    {
        public ValidationResult ValidationResult { get; set; }

        public byte[] ExportData { get; set; }

        public bool HasMacros { get; set; }
    }

    public class ImportReportArguments
    {
        public bool OverwriteExisting { get; set; }

        public string Name { get; set; }

        public byte[] ImportData { get; set; }

        public string Type { get; set; }

        public bool HasMacros { get; set; }
    }

    public class SaveReportDraftArguments
    {
        public Guid ReportId { get; set; }

        public byte[] ReportData { get; set; }

        public bool HasMacros { get; set; }

        public string SupportedEngineVersion { get; set; }
    }

    public class ImportReportResult
    {
        public Guid LibraryId { get; set; }

        public Guid ReportId { get; set; }

        public bool ItemAlreadyExist { get; set; }

        public ValidationResult ValidationResult { get; set; }
    }

    public class GetReportDefinitionResult
    {
        public string Title { get; set; }

        public byte[] Report { get; set; }

        public bool IsValid { get; set; }

        public string Message { get; set; }
    }

    public class SaveReportDefinitionArguments
    {
        public string Name { get; set; }

        public byte[] Report { get; set; }
    }

    public class SaveReportDefinitionResult
    {
        public Guid LibraryId { get; set; }

        public Guid ReportId { get; set; }

        public bool IsValid { get; set; }

        public string Message { get; set; }
    }
}
