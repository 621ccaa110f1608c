/*
 * A template download: the file name, its raw bytes and an optional creation time with offset.
 */
using System;

namespace WelraTro.ReportDesigner.Shared.ViewModels
{
   public class DownloadReportTemplateResult
   {
      public string Filename { get; set; }
      public byte[] Content { get; set; }
      public DateTimeOffset? DateCreated { get; set; }
   }
}
