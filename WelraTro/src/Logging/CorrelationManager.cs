/*
 * Gives static access to the current correlation through a settable provider, and returns null
 * while no provider is set.
 */
namespace WelraTro.Logging
{
    public static class CorrelationManager
    {
        public static ICorrelationProvider CorrelationProvider { get; set; }

        public static Correlation GetCorrelation()
        {
            return CorrelationProvider?.GetCorrelation();
        }
    }
}
