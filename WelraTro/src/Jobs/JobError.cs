/*
 * Error details for a job, with a code, invariant, display and technical text and a correlation
 * id, marked for camel-case JSON.
 */
using WelraTro.Toolkit.Json;

namespace WelraTro.Jobs
{
    [JsonCamelCase]
    public class JobError
    {
        public string CorrelationId { get; set; }
        public string ErrorCode { get; set; }
        public string InvariantText { get; set; }
        public string DisplayText { get; set; }
        public string TechnicalText { get; set; }
    }
}
