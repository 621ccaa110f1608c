using System;
using System.Globalization;
using WelraTro.Toolkit;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeLeaf class.
    /// </summary>
    public abstract class QueryNodeLeaf : QueryNode
    {
        #region Interface

        /// <summary>
        /// Gets the data type.
        /// </summary>
        /// <value>
        /// The data type.
        /// </value>
        public abstract LeafDataType DataType { get; }

        #endregion Interface

        #region Initialization

        /// <summary>Initializes a new instance of the <see cref="QueryNodeLeaf" /> class.</summary>
        /// <param name="value">The value.</param>
        protected QueryNodeLeaf(string value)
        {
            // The raw source text is kept unchanged; Value applies Convert on every read rather
            // than caching.
            SourceValue = value;
        }

        #endregion Initialization

        #region Methods

        /// <summary>
        /// Gets the source value.
        /// </summary>
        /// <value>
        /// The source value.
        /// </value>
        public string SourceValue { get; }

        /// <summary>
        /// Gets the translated string value represented by the QNode source.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value => Convert(SourceValue);

        #endregion Methods

        #region Helpers

        /// <summary>
        /// Converts the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        protected virtual string Convert(string source)
        {
            // Default conversion is identity; subclasses override it to translate source text into
            // the value they expose.
            return source;
        }

        /// <summary>
        /// Creates the constant.
        /// </summary>
        /// <param name="o">The o.</param>
        /// <returns></returns>
        public static QueryNodeLeaf CreateConstant(object o)
        {
            // is it NULL ?
            if (o == null)
            {
                // Null becomes a NULL leaf rather than an exception.
                return new QueryNodeNull();
            }

            // is it a number ?
            var type = o.GetType();
            // Only int, short and long map to integer constants; other integral types such as byte
            // or uint fall through to a string constant.
            if (type == typeof(int) || type == typeof(short) || type == typeof(long))
            {
                return new QueryNodeIntegerConstant(o.ToString());
            }
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
            {
                // Invariant culture keeps a dot as decimal separator, for example 1.5 stays "1.5"
                // instead of "1,5" in some cultures.
                return new QueryNodeRealConstant(o.ToString(CultureInfo.InvariantCulture));
            }
            if (type == typeof(DateTime))
            {
                var dateTime = (DateTime)o;
                // The sortable "s" format gives text like 2020-01-31T13:45:00 with no time zone,
                // stored as a string constant.
                return new QueryNodeStringConstant(dateTime.ToString("s"));
            }
            // Any other type, including bool and enums, is stored as its ToString text.
            return new QueryNodeStringConstant(o.ToString());
        }
        #endregion
    }
}
