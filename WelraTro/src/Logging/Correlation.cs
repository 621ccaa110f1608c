/*
 * Correlation data held as strings: id, parent id, name and correlation vector.
 */
namespace WelraTro.Logging
{
    public class Correlation
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Name { get; set; }
        public string CorrelationVector { get; set; }
    }
}
