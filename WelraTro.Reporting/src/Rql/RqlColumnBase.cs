/*
 * Adds an output Alias to an RQL attribute, leaves rendering with or without aggregation to
 * subclasses, and extends equality and hashing to cover the alias.
 */
using System.Text;

namespace WelraTro.Reporting.Rql
{
    public abstract class RqlColumnBase : RqlAttribute
    {
        protected RqlColumnBase()
        {
        }
        protected RqlColumnBase(string attr)
            : base(attr)
        {
        }
        protected RqlColumnBase(string dim, string attr)
            : base(dim, attr)
        {
        }
        protected RqlColumnBase(AttributeInfo mi)
            : base(mi)
        {
        }
        [System.Xml.Serialization.XmlAttribute]
        public string Alias { get; set; }

        protected StringBuilder AppendAlias(StringBuilder buf)
        {
            // Alias "Total" writes the prefix "[Total] : "; a null or empty alias writes nothing.
            if (!string.IsNullOrEmpty(Alias))
                buf.Append("[" + Alias + "] : ");
            return buf;
        }

        public abstract StringBuilder ToString(StringBuilder buf, bool aggregated);

        /// <summary>
        /// Renders into a fresh builder through the abstract overload and returns the text.
        /// </summary>
        public virtual string ToString(bool aggregated)
        {
            var sb = new StringBuilder();
            return ToString(sb, aggregated).ToString();
        }

        public override bool Equals(object obj)
        {
            // Objects that are not columns, and null, compare unequal.
            return obj is RqlColumnBase && Equals((RqlColumnBase) obj);
        }

        protected bool Equals(RqlColumnBase other)
        {
            // The base call binds to Equals(RqlAttribute), which compares dimension, attribute and
            // function; the alias is compared on top of that.
            return base.Equals(other) && string.Equals(Alias, other.Alias);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes Alias into the base hash the same way, so columns that compare equal keep
                // equal hash codes.
                return (base.GetHashCode()*397) ^ (Alias != null ? Alias.GetHashCode() : 0);
            }
        }
    }
}
