// Stand-in for the Owin package's IAppBuilder (019 names it only as a parameter type; no member is called).
namespace Owin
{
    public interface IAppBuilder
    {
    }
}
