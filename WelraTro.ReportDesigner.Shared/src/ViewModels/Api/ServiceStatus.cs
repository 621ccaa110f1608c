/*
 * Availability and client/server compatibility states of a service; an unset value reads as
 * Unknown (zero).
 */
namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
    public enum ServiceStatus
    {
        Unknown = 0,
        Running = 1,
        Unavailable = 2,
        ClientUpgradeAvailable = 3,
        ClientIncompatible = 4,
        ServerIncompatible = 5,
        Enterprise = 6,
        StandAlone = 7
    }
}
