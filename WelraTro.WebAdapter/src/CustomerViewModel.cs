/*
 * Pairs a customer's Guid identifier with its name.
 */
namespace WelraTro.WebAdapter
{
    public class CustomerViewModel
    {
        public System.Guid Id { get; set; }
        public string Name { get; set; }
    }
}
