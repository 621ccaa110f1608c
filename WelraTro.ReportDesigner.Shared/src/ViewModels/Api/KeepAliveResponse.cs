/*
 * The reply to a keep-alive call, carrying one version string.
 */
using System;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
  public class KeepAliveResponse
  {
    public string Version { get; set; }
  }
}
