/*
 * Abstract base for RQL phrases that name a dimension attribute with an optional Function text. It
 * renders the name in square-bracket form and defines equality and hashing over Dimension,
 * Attribute and Function, so phrases that compare equal also hash alike. Subclasses supply Accept
 * for visitors.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Rql
{
    public abstract class RqlAttribute : IRqlPhrase
    {
        public abstract object Accept(IRqlStatementVisitor visitor);

        protected RqlAttribute()
        {
        }
        protected RqlAttribute(string attr)
            : this(null, attr)
        {
        }
        protected RqlAttribute(AttributeInfo mi)
            : this(mi.DimensionName, mi.Name)
        {
        }
        protected RqlAttribute(string dim, string attr)
        {
            Dimension = dim;
            Attribute = attr;
        }
        [XmlAttribute]
        public string Dimension { get; set; }
        [XmlAttribute]
        public string Attribute { get; set; }
        [XmlAttribute]
        public string Function { get; set; }

        /// <summary>
        /// True only when both parts are non-empty, so instances built from a single attribute name
        /// report false.
        /// </summary>
        public bool HasAttribute => !string.IsNullOrEmpty(Dimension) && !string.IsNullOrEmpty(Attribute);

        public override string ToString()
        {
            var sb = new StringBuilder();
            return ToString(sb).ToString();
        }

        /// <summary>
        /// Cache for the bracketed name. The first ToString(StringBuilder) call fills it and
        /// nothing resets it, so later changes to Dimension or Attribute are not rendered.
        /// </summary>
        string _attrName;
        protected StringBuilder AppendFunction(StringBuilder buf)
        {
            if (string.IsNullOrEmpty(Function))
                return buf;
            // Function "Sum" appends "(Sum)"; a null or empty Function leaves buf untouched.
            return buf.Append("(" + Function + ")");
        }

        public virtual StringBuilder ToString(StringBuilder buf)
        {
            if (_attrName == null)
            {
                if (Dimension == "KPI")
                {
                    // KPI names are written from Attribute alone, one bracket pair per dotted
                    // part: "Margin.Pct" gives "[Margin].[Pct]".
                    _attrName = "[" + string.Join("].[", Attribute.Split('.')) + "]";
                }
                else
                {
                    // Only a null Dimension is left out; "Sales" and "Region" give
                    // "[Sales].[Region]".
                    _attrName = Dimension == null
                        ? "[" + Attribute + "]"
                        : "[" + Dimension + "].[" + Attribute + "]";
                }
            }
            buf.Append(_attrName);
            return buf;
        }

        public override bool Equals(object obj)
        {
            var attr = (RqlColumnBase)obj;
            return Attribute == attr.Attribute && Dimension == attr.Dimension && Function == attr.Function;
        }

        protected bool Equals(RqlAttribute other)
        {
            // Compares the same fields as Equals(object), whether or not ToString has run.
            return string.Equals(Dimension, other.Dimension) && string.Equals(Attribute, other.Attribute) && string.Equals(Function, other.Function);
        }

        public override int GetHashCode()
        {
            // Null fields add 0, and unchecked lets the multiply by 397 wrap on overflow instead
            // of throwing.
            unchecked
            {
                int hashCode = (Dimension != null ? Dimension.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Attribute != null ? Attribute.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Function != null ? Function.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
