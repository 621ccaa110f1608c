/*
 * Holds a data source and an optional channel, written and parsed in DataSource.Channel form.
 */
using System;

namespace WelraTro.Reporting.Report.Definition
{
    public class SourceContext
    {
        public SourceContext() : this(null, null)
        { }

        public SourceContext(string dataSource, string channel)
        {
            // Only the constructor turns a null data source into an empty string.
            DataSource = dataSource ?? string.Empty;
            Channel = channel;
        }

        public string DataSource { get; set; }

        public string Channel { get; set; }

        /// <summary>
        /// Splits on dots and ignores parts past the second: Sales.Web gives Sales and Web, Sales
        /// gives a null channel, and null or empty input leaves DataSource empty.
        /// </summary>
        public static SourceContext Parse(string context)
        {
            var sourceContext = new SourceContext();
            if (!string.IsNullOrEmpty(context))
            {
                var context2 = context.Split('.');

                sourceContext.DataSource = context2[0];
                sourceContext.Channel = context2.Length > 1 ? context2[1] : null;
            }
            return sourceContext;
        }

        public override string ToString() => string.IsNullOrEmpty(Channel) ?
            DataSource : $"{DataSource}.{Channel}";
    }
}
