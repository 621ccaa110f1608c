/*
 * Contract for components that add their own setup to an OWIN app builder.
 */
using Owin;

namespace WelraTro.Toolkit.Web
{
    public interface IOwinConfigurator
    {
        void Configure(IAppBuilder app);
    }
}
