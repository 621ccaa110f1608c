/*
 * Chooses an adapter class from the form of the service address, creates it by reflection, and
 * initializes it with the address, the host product version and the client version.
 */
using System;
using System.Diagnostics;
using WelraTro.ReportDesigner.Shared.Services;

namespace WelraTro.ReportPlayer
{
    public static class ServiceAdapterFactory
    {
        /// <summary>
        /// This is the product version of the running process's main executable, read once when the
        /// class is first used.
        /// </summary>
        private static readonly string _excelVersion = Process.GetCurrentProcess().MainModule.FileVersionInfo.ProductVersion;

        public static IServiceAdapter CreateAdapter(string serviceUrl, string clientVersion)
        {
            // An empty address, or one without "://" such as a local path, selects the standalone
            // adapter; an address with a scheme selects the web adapter.
            var typename = string.IsNullOrEmpty(serviceUrl) || !serviceUrl.Contains("://")
                ? "WelraTro.StandaloneAdapter.Adapter, WelraTro.StandaloneAdapter"
                : "WelraTro.WebAdapter.Adapter, WelraTro.WebAdapter";

            // Type.GetType returns null when the assembly cannot be found, and then this method
            // returns null, so callers must check the result.
            var type = Type.GetType(typename);
            IServiceAdapter adapter = null;

            if (type != null)
            {
                adapter = (IServiceAdapter)Activator.CreateInstance(type);
                adapter.Initialize(serviceUrl, _excelVersion, clientVersion);
            }

            return adapter;
        }
    }
}
