/*
 * Models one comparison between an attribute of each of two dimensions, plus the logical operator
 * that ties it to the condition written before it. The constructors fix the dimensions and whether
 * the condition is valid; one of them parses the comparison from operator text. The dimensions are
 * used only to resolve attribute names through AttributeName1 and AttributeName2. ToFormula
 * appends the condition to a builder shared across calls, so calling it for each condition in turn
 * builds one formula in the same bracketed "[Dim].[Attr]" form that Link's rename helpers search
 * for.
 */
using System.Linq;
using System.Text;

namespace WelraTro.Framework.Meta
{
    /// <summary>
    /// One comparison between an attribute of each dimension, joined to the earlier condition by
    /// its logical operator.
    /// </summary>
    public class LinkCondition
    {
        /// <summary>
        /// Read-only after construction; they are null when built by the default constructor.
        /// </summary>
        private readonly MetaDimension _dimension1, _dimension2;
        
        /// <summary>
        /// Starts invalid with no dimensions, so neither name setter can resolve a name.
        /// </summary>
        public LinkCondition()
        {
            _dimension1 = null;
            _dimension2 = null;
            Attribute1 = null;
            Attribute2 = null;
            ComparisonOperator = ComparisonOperator.Equal;
            LogicalOperator = LogicalOperator.And;
            IsValid = false;

        }

        /// <summary>
        /// These dimensions serve only name lookup; ToFormula takes dimension names from the
        /// attributes themselves.
        /// </summary>
        public LinkCondition(MetaDimension dim1, MetaDimension dim2, DimensionAttribute attr1, DimensionAttribute attr2,
            ComparisonOperator compOp, LogicalOperator logOp)
        {
            _dimension1 = dim1;
            _dimension2 = dim2;
            Attribute1 = attr1;
            Attribute2 = attr2;
            ComparisonOperator = compOp;
            LogicalOperator = logOp;
            // Valid only when both attributes are set.
            IsValid = attr1 != null && attr2 != null;
        }

        /// <summary>
        /// "!=" and "&lt;&gt;" both map to NotEqual, but GetComparisonOperator writes NotEqual back
        /// as "&lt;&gt;", so "!=" does not survive a round trip as text.
        /// </summary>
        public LinkCondition(DimensionAttribute attr1, DimensionAttribute attr2, string comparison)
        {
            // Dimensions come from the attributes, so the name setters fail when the attribute was
            // null.
            _dimension1 = attr1 != null ? attr1.MetaDimension : null;
            _dimension2 = attr2 != null ? attr2.MetaDimension : null;
            Attribute1 = attr1;
            Attribute2 = attr2;
            LogicalOperator = LogicalOperator.And;
            IsValid = attr1 != null && attr2 != null;

            switch (comparison)
            {
                case "=":
                    ComparisonOperator = ComparisonOperator.Equal;
                    break;
                case "!=":
                case "<>":
                    ComparisonOperator = ComparisonOperator.NotEqual;
                    break;
                case "<":
                    ComparisonOperator = ComparisonOperator.Less;
                    break;
                case "<=":
                    ComparisonOperator = ComparisonOperator.LessEqual;
                    break;
                case ">":
                    ComparisonOperator = ComparisonOperator.Greater;
                    break;
                case ">=":
                    ComparisonOperator = ComparisonOperator.GreaterEqual;
                    break;
                // An unknown operator leaves ComparisonOperator at its default and marks the
                // condition invalid.
                default:
                    IsValid = false;
                    break;
            }
        }

        /// <summary>
        /// Set only by the constructors, so assigning Attribute1 or Attribute2 later leaves it
        /// unchanged.
        /// </summary>
        public bool IsValid { get; }


        public DimensionAttribute Attribute1 { get; set; }

        public DimensionAttribute Attribute2 { get; set; }

        public string AttributeName1
        {
            get { return Attribute1 != null ? Attribute1.Name : string.Empty; }
            set
            {
                // Throws if the condition was built without a first dimension.
                Attribute1 = _dimension1.DimensionAttributes.TryToGet(value);
            }
        }

        /// <summary>
        /// Works like AttributeName1, but resolves the name against the second dimension.
        /// </summary>
        public string AttributeName2
        {
            get { return Attribute2 != null ? Attribute2.Name : string.Empty; }
            set
            {
                Attribute2 = _dimension2.DimensionAttributes.TryToGet(value);
            }
        }

        public ComparisonOperator ComparisonOperator { get; set; }

        public LogicalOperator LogicalOperator { get; set; }

        /// <summary>
        /// Returns an empty string for any value other than And or Or.
        /// </summary>
        private string GetLogicalOperator()
        {
            string opStr = string.Empty;
            switch (LogicalOperator)
            {
                case LogicalOperator.And:
                    opStr = "AND";
                    break;
                case LogicalOperator.Or:
                    opStr = "OR";
                    break;
            }
            return opStr;
        }

        /// <summary>
        /// Returns the text form of ComparisonOperator, or an empty string for a value with no case
        /// here.
        /// </summary>
        public string GetComparisonOperator()
        {
            string opStr = string.Empty;
            switch (ComparisonOperator)
            {
                case ComparisonOperator.Equal:
                    opStr = "=";
                    break;
                case ComparisonOperator.Greater:
                    opStr = ">";
                    break;
                case ComparisonOperator.GreaterEqual:
                    opStr = ">=";
                    break;
                case ComparisonOperator.Less:
                    opStr = "<";
                    break;
                case ComparisonOperator.LessEqual:
                    opStr = "<=";
                    break;
                case ComparisonOperator.NotEqual:
                    opStr = "<>";
                    break;
            }
            return opStr;
        }

        /// <summary>
        /// Example: writing an Equal condition and then a Less condition whose logical operator is
        /// Or gives "[A].[x] = [B].[y] OR [A].[z] &lt; [B].[w]"; the second condition's logical
        /// operator supplies the joining word.
        /// </summary>
        public void ToFormula(StringBuilder sb)
        {
            // The first condition written has no operator before it, so the first condition's
            // logical operator is never used.
            if (sb.Length > 0 && Attribute1 != null && Attribute2 != null)
            {
                sb.Append(" " + GetLogicalOperator() + " ");
            }
            // With a missing attribute nothing is written.
            if (Attribute1 != null && Attribute2 != null)
            {
                // Example: "[Sales].[CustId] = [Customer].[Id]".
                sb.Append($"[{Attribute1.MetaDimension.Name}].[{Attribute1.Name}] {GetComparisonOperator()} [{Attribute2.MetaDimension.Name}].[{Attribute2.Name}]");
            }
        }
    }    
}
