/*
 * Packs storage entries, with values read from a worksheet, into a gzip-compressed XML file, and
 * unpacks such files. The base class holds the file name, the serializer and the static helpers.
 * The generic subclass takes two delegates, one that finds a StorageInfo's worksheet and one that
 * reads a cell, plus optional default values. Generate resolves each worksheet, skips entries
 * without one, overwrites property values in place from the cells, then serializes the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using WelraTro.Reporting.Report.Instance;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Render
{
    public abstract class WritebackWrapper
    {
        public const string FileName = "Writeback.xml";

        protected static XmlSerializer GetSerializer()
        {
            return XmlUtils.GetSerializer(typeof(StorageInfo[]));
        }

        /// <summary>
        /// True only when the job asks for the writeback format and its data has storages; if
        /// either is missing, writeback is disabled.
        /// </summary>
        public static bool IsEnabled(ExcelRenderJob job)
        {
            return job.Formats.HasFlag(RenderFormats.GenerateWriteback) && job.Data.Storages != null;
        }

        public static RenderResult ToRenderResult(StorageInfo[] storage)
        {
            // Serialize the array to an XML string, then gzip it as UTF-8 bytes; Extract reverses
            // both steps with the same encoding.
            var writeback = StringUtils.GZipString(GetSerializer().SerializeToString(storage), Encoding.UTF8);
            return
                new RenderResult(FileName, RenderFormats.GenerateWriteback)
                {
                    Content = writeback
                };
        }

        public static IEnumerable<StorageInfo> Extract(RenderResult renderedWriteback)
        {
            return Extract(renderedWriteback.Content);
        }

        public static IEnumerable<StorageInfo> Extract(byte[] content)
        {
            var source = StringUtils.UnGZipString(content, Encoding.UTF8);
            return GetSerializer().DeserializeFromString<StorageInfo[]>(source);
        }

        public static RenderItem FindWriteback(IEnumerable<RenderItem> items)
        {
            return (from i in items where i.Name == FileName select i).FirstOrDefault();
        }
    }

    /// <summary>
    /// Utility class for writing back entries to writeback storage.
    /// </summary>
    /// <typeparam name="TSheet">Type of worksheet.</typeparam>
    public class WritebackWrapper<TSheet> : WritebackWrapper
    {
        private readonly Func<StorageInfo, TSheet> _sheetFromInfo;
        private readonly Func<TSheet, int, int, object> _getCellValue;

        private readonly IDictionary<string, object> _defaultValues;

        public WritebackWrapper(Func<StorageInfo, TSheet> sheetFromInfo, Func<TSheet, int, int, object> getCellValue, IDictionary<string, object> defaultValues = null)
        {
            _sheetFromInfo = sheetFromInfo;
            _getCellValue = getCellValue;
            _defaultValues = defaultValues ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Generate writeback file and return its <see cref="RenderResult"/>.
        /// </summary>
        /// <param name="storage">Entries to include to writeback.</param>
        /// <returns>Writeback render result.</returns>
        public RenderResult Generate(IEnumerable<StorageInfo> storage)
        {
            return ToRenderResult(PrepareWriteback(storage).ToArray());
        }

        /// <summary>
        /// Pull new values for entries from the worksheet.
        /// </summary>
        /// <param name="entries">Entries to write back to storage.</param>
        /// <returns>Collection of entries with updated values.</returns>
        private IEnumerable<StorageInfo> PrepareWriteback(IEnumerable<StorageInfo> entries)
        {
            // Nothing runs until Generate calls ToArray; StorageInfos whose sheet delegate returns
            // null are dropped from the output.
            return entries
                .Select(st => new {st, ws = _sheetFromInfo(st)})
                .Where(a => a.ws != null)
                .Select(a => PrepareEntries(a.st, a.ws));
        }

        private StorageInfo PrepareEntries(StorageInfo st, TSheet worksheet)
        {
            foreach (var entry in st.StorageEntries)
            {
                var cellValue = _getCellValue(worksheet, entry.Row, entry.Column);
                // The first property takes the entry's own cell value, or the configured default
                // (or null) when the cell reads as null.
                var firstProperty = entry.Properties.First();
                firstProperty.Value = cellValue ?? GetDefault(firstProperty);

                // Later properties are resolved only when their value is a Coordinate pointing at
                // another cell on the same worksheet.
                foreach (var prop in entry.Properties.Skip(1).Where(p => p.Value is Coordinate))
                {
                    // assumption: all references are from the same sheet
                    var referenceLocation = prop.Value as Coordinate;
                    var value = _getCellValue(worksheet, referenceLocation.Row, referenceLocation.Column);
                    if (prop.Value is Reference)
                    {
                        try
                        {
                            // A Reference becomes this entry's cell value times the referenced
                            // cell's value, e.g. 4 and 2.5 give 10; a conversion that throws uses
                            // the default.
                            prop.Value = Convert.ToDecimal(cellValue) * Convert.ToDecimal(value);
                        }
                        catch
                        {
                            prop.Value = GetDefault(prop);
                        }
                    }
                    else if (prop.Value is Coordinate)
                    {
                        // A plain Coordinate takes the referenced cell's value, or the default
                        // when that reads as null.
                        prop.Value = value ?? GetDefault(prop);
                    }
                }
            }

            // The same StorageInfo instance is returned, changed in place, not a copy.
            return st;
        }

        private object GetDefault(StorageProperty property)
        {
            // Defaults are keyed by dimension and name joined with a dot, e.g. dimension A and
            // name B use key A.B; no match yields null.
            return _defaultValues.TryGetValue(property.Dimension + "." + property.Name, out var value) ? value : null;
        }
    }
}
