using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Definition
{
    /// <summary>
    /// Describes the characteristics of an Attribute which is used to uniquely identify an element in a Report.
    /// </summary>
    public interface IKeyAttribute : IKeyedObject<string>
    {
        /// <summary>
        /// Gets the name of the dimension.
        /// </summary>
        /// <value>The name of the dimension.</value>
        string DimensionName { get; }
        /// <summary>
        /// Gets the name of the attribute.
        /// </summary>
        /// <value>The name of the attribute.</value>
        string AttributeName { get; }
        /// <summary>
        /// Gets the attribute alias name.
        /// </summary>
        /// <value>The alias.</value>
        string Alias { get; }
    }
}
