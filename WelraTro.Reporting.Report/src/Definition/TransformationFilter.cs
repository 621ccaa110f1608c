using System.Collections.Generic;

namespace WelraTro.Reporting.Report.Definition
{
    /// <summary>
    /// Represents a Filter Transformation operation specification
    /// </summary>
    public class TransformationFilter : Transformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransformationFilter"/> class.
        /// </summary>
        public TransformationFilter()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransformationFilter"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="sources">The sources.</param>
        /// <param name="arguments">The arguments.</param>
        public TransformationFilter(string name, IEnumerable<Source> sources, string[] arguments)
        {
            // Name is assigned here; the parameterless constructor leaves it unset, so callers
            // using that path must set it themselves.
            Name = name;
            // Sources must already be non-null for AddRange to work, and a null sources argument
            // throws rather than producing an empty list.
            Sources.AddRange(sources);
            // The array is stored by reference, so later changes to the caller's array show
            // through.
            Arguments = arguments;
        }
    }
}
