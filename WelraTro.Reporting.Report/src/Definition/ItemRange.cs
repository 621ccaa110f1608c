/*
 * A plain inclusive index range serialized as From and To attributes, with an optional offset
 * added to both ends.
 */
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    public class ItemRange : IItemRange
    {
        public ItemRange()
        {
        }

        public ItemRange(int from, int to)
        {
            From = from;
            To = to;
        }

        public ItemRange(int offset, IItemRange range)
            : this(offset, range.From, range.To)
        {
        }

        /// <summary>
        /// Example: offset 10 with from 2 and to 4 gives 12..14. Nothing here keeps From at or
        /// below To.
        /// </summary>
        public ItemRange(int offset, int from, int to)
        {
            From = offset + from;
            To = offset + to;
        }

        [XmlAttribute]
        public int From { get; set; }

        [XmlAttribute]
        public int To { get; set; }
    
        /// <summary>
        /// Inclusive count, so 12..14 gives 3.
        /// </summary>
        public int Size
        {
            get { return To - From + 1; }
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}", From, To);
        }
    }
}
