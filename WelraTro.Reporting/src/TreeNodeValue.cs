/*
 * Pairs a tree id with a string value; ParameterValue.DisplayValue shows only the Value.
 */
namespace WelraTro.Reporting
{
    public class TreeNodeValue
    {
        public long TreeId { get; set; }

        public string Value { get; set; }
    }
}
