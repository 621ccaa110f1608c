/*
 * Options value with a single flag, AllowNested, which defaults to false.
 */
namespace WelraTro.Resiliency
{
    public struct ResilientOptions
    {
        public bool AllowNested { get; set; }
    }
}
