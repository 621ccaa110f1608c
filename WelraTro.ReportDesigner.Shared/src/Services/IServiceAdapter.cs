/*
 * Initialized with the service URL and client versions, then resolves services by type.
 */
namespace WelraTro.ReportDesigner.Shared.Services
{
    public interface IServiceAdapter
    {
        void Initialize(string serviceUrl, string excelVersion, string clientVersion);
        T GetService<T>() where T : class;
    }
}
