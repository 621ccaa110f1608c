using System.Collections.Generic;

namespace WelraTro.CALSARIX.MetaProcessing
{
    /// <summary>
    /// Represents the function to retrieve the companies names from client.
    /// </summary>
    /// <returns>A list of companies names.</returns>
    public delegate IReadOnlyCollection<string> CompaniesResolver();
}
