namespace WelraTro.Reporting.Report.Render
{
    using System;
    using WelraTro.Reporting.Report.Instance;
    using WelraTro.Toolkit;

    public class RenderJob
    {
        public Guid Id { get; set; }

        public RenderFormats Formats { get; set; }

        public ExecuteResult Data { get; set; }
    }

    public class ExcelRenderJob : RenderJob
    {
        public byte[] Template { get; set; }

        public string TemplateFile { get; set; }

        public string Password { get; set; }

        public string RenderedInstanceFile { get; set; }

        public string TempFolder { get; set; }

        public SerializableDictionary<string, object> DefaultValues { get; set; }

        public bool PreserveFormulas { get; set; }

        public bool ProtectNonInputCells { get; set; }

        public bool ReplaceIndirect { get; set; }
    }
}
