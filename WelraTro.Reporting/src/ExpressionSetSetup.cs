using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Reporting
{
    /// <summary>
    /// A support object containing a collection of Expression sets.
    /// </summary>
    public class ExpressionSetSetup
    {
        #region Constructors
        #region ExpressionSetSetup()
        /// <summary>
        /// Creates a new instance of the <see cref="ExpressionSetSetup"/> class.
        /// </summary>
        public ExpressionSetSetup()
        {
        }
        #endregion
        #endregion
        #region Properties
        #region ExpressionSets
        /// <summary>
        /// Gets or sets the <see cref="ExpressionSetInfo"/> instances.
        /// </summary>
        public ExpressionSetInfoCollection ExpressionSets { get; set; }
        #endregion 
        #endregion
    }

	/// <summary>
	/// Collection of expression sets
	/// </summary>
	public class ExpressionSetInfoCollection : System.Collections.Generic.List<ExpressionSetInfo>
	{
		/// <summary>
		/// Matches on Name only; returns null when no set has that name.
		/// </summary>
		public ExpressionSetInfo Find(string treeName)
		{
			return this.FirstOrDefault(info => info.Name == treeName);
		}

		/// <summary>
		/// Returns null when no set has this id.
		/// </summary>
		public ExpressionSetInfo Find(Guid id)
		{
			return this.FirstOrDefault(info => info.Id == id);
		}
	}
}
