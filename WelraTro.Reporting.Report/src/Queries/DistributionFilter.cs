using System;

namespace WelraTro.Reporting.Report.Queries
{
    /// <summary>
    /// Filter options for apply to data distributions
    /// </summary>
    [Flags]
    public enum DistributionFilter
    {
        /// <summary>
        /// No filters will be applied to the distribution
        /// </summary>
        None = 0,
        /// <summary>
        /// Only <see cref="DistributionMode" /> extracts will be applied to the distribution
        /// </summary>
        DistributionMode = 0x1,
        /// <summary>
        /// Only <see cref="DistributionLabel" /> extracts will be applied to the distribution
        /// </summary>
        Labels = 0x2,

        /// <summary>
        /// All <see cref="Extract" /> will be applied to the distribution
        /// </summary>
        All = DistributionMode | Labels
    }
}
