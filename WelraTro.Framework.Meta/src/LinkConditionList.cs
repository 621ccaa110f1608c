/*
 * List of link conditions with a validity flag and a formula builder that appends each condition's
 * formula text, in list order, into one string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelraTro.Framework.Meta
{
    public class LinkConditionList : List<LinkCondition>
    {
        private bool _isValid;

        public LinkConditionList()
        {
            _isValid = true;
        }

        public LinkConditionList(IEnumerable<LinkCondition> elements)
            : base(elements)
        {
            _isValid = true;
        }

        public bool IsValid
        {
            get
            {
                // Valid only while the flag is set and every condition is valid, so an empty list
                // with the flag set counts as valid.
                return _isValid ? this.All(lc => lc.IsValid) : false;
            }
            set { _isValid = value; }
        }

        public string ToFormula()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var lnkCond in this)
            {
                lnkCond.ToFormula(sb);
            }
            return sb.ToString();
        }
    }    
}
