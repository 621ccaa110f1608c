/*
 * Licence names and whether budget write-back is enabled.
 */
namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
  public class LicenseResponse
  {
    public string[] Licenses { get; set; }
    public bool BudgetWriteBackEnabled { get; set; }
  }
}
