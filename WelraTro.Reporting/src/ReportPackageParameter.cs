/*
 * Pairs a report id with its parameter values and gives the pair value equality. Two instances are
 * equal only when they have the same runtime type and the same ReportId. Their ParameterValues
 * must also both be null or compare equal through ParameterValueCollection.Equals.
 */
using System;
using System.Xml.Serialization;

namespace WelraTro.Reporting
{
    /// <summary>
    /// Marshaling object package for transferring report package parameters internally.
    /// </summary>
    public class ReportPackageParameter
    {
        [XmlAttribute]
        public Guid ReportId { get; set; }

        public ParameterValueCollection ParameterValues { get; set; }

        /// <summary>
        /// Delegates to ParameterValueCollection.Equals.
        /// </summary>
        protected bool Equals(ReportPackageParameter other)
        {
            return ReportId.Equals(other.ReportId) && Equals(ParameterValues, other.ParameterValues);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;

            return Equals((ReportPackageParameter)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplies the id's hash by 397 and XORs it with the values' hash, using 0 when
                // the values are null. The unchecked block lets the multiplication wrap on
                // overflow.
                return (ReportId.GetHashCode() * 397) ^ (ParameterValues != null ? ParameterValues.GetHashCode() : 0);
            }
        }
    }
}
