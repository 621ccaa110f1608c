/*
 * Carries the id, name and installed flag of the customer to delete.
 */
using System;

namespace WelraTro.Customers
{
    public class DeleteCustomerModel
    {
        public Guid CustomerId { get; set; }
        public string Name { get; set; }
        public bool IsInstalled { get; set; }
    }
}
