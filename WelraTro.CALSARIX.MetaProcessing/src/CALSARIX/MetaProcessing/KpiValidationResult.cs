/*
 * Outcome of a KPI check: whether it is valid, the error text, and whether it uses a function
 * definition.
 */
namespace WelraTro.CALSARIX.MetaProcessing
{
    public class KpiValidationResult
    {
        public bool IsValid { get; set; }

        public string Message { get; set; }

        public bool ContainsPeriodFunction { get; set; }
    }
}
