/*
 * Data returned from authentication: the outcome and a message, the user's id, names and tenant,
 * licence names, a suggested ping interval and the budget write-back flag.
 */
using System;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
  public class AuthenticateResult
  {
    public bool IsAuthenticated { get; set; }
    public string Message { get; set; }
    public Guid UserId { get; set; }
    public string Username { get; set; }
    public string UserDisplayName { get; set; }
    public string TenantName { get; set; }
    public int RecommendedPingInterval { get; set; }
    public string[] Licenses { get; set; }
    public bool BudgetWriteBackEnabled { get; set; }
  }
}
