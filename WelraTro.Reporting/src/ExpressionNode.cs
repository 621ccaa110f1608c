using System;
using System.Xml.Serialization;
using WelraTro.Reporting.Expressions;
using WelraTro.Toolkit.Text;

namespace WelraTro.Reporting
{
	
    /// <summary>
    /// Expression definition.
    /// </summary>
    public class ExpressionNode : ItemNode, IExpressionContainer
    {
        #region Constructors
        #region ExpressionNode()
        /// <summary>
        /// Creates a new instance of the <see cref="ExpressionNode"/> class.
        /// </summary>
        public ExpressionNode()
        {
        }
        #endregion
        #region ExpressionNode(string name, object value)
        /// <summary>
        /// Creates a new instance of the <see cref="ExpressionNode"/> class.
        /// </summary>
        /// <param name="name">Name of the expression.</param>
        /// <param name="value">Value of the expression.</param>
        public ExpressionNode(string name, object value)
            : base(name, value)
        {
        }
        #endregion
        #region ExpressionNode(Expression exp)
        /// <summary>
        /// Creates a new instance of the <see cref="ExpressionNode"/> class.
        /// </summary>
        /// <param name="exp">Expression info.</param>
        public ExpressionNode(Expression exp)
        {
            Name = exp.Name;
            DisplayName = exp.DisplayName;
            Description = exp.Description;
            // The filter groups are cloned so the node and the expression do not share them.
            FilterGroups = exp.FilterGroups.Clone();
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Characters that would clash with path tokens such as "{Set.Name}"; '.' is the path
        /// separator.
        /// </summary>
        protected static readonly char[] InvalidChars = new[] { '{', '}', '(', ')', '.' };

        #region DataFormat
        /// <summary>
        /// Datafromat.
        /// </summary>
        public const string DataFormat = "ExpressionNode";
        #endregion
        #region Filters
        private ExpressionInfoGroupCollection _filters;

        /// <summary>
        /// Filters for the expression.
        /// </summary>
        public ExpressionInfoGroupCollection FilterGroups
        {
            // Created on first read, so a getter never returns null; Clone and CreateExpression
            // check the field so they do not create it.
            get
            {
                return _filters ?? (_filters = new ExpressionInfoGroupCollection());
            }
            set
            {
                _filters = value;
            }
        }
        #endregion
        #region Description
        /// <summary>
        /// Gets or sets the expression description.
        /// </summary>
        public string Description { get; set; }
        #endregion
				#region IsFilter
				/// <summary>
				/// The node is a filter if it has no children.
				/// </summary>
				[XmlIgnore]
				public bool IsFilter
				{
					get { return !this.HasChildren; }
				}
				#endregion
				#region NodePathToken
				/// <summary>
				/// Gets the node path token.
				/// </summary>
				[XmlIgnore]
				public string NodePathToken
				{
					get
					{
						// Builds a "{Root.Path}" style token from the root name and this node's
						// path.
						return ExpressionPath.ToString(Root.Name, this.GetPath(true));
					}
				}
				#endregion
				#region NodeType
				/// <summary>
				/// Gets nodes type.
				/// </summary>
				[XmlIgnore]
				public NodeReferenceType NodeType
				{
					get { return NodeReferenceType.Expressions; }
				}
				#endregion
				#region Caption
				/// <summary>
				/// Gets the Caption.
				/// </summary>
				[XmlIgnore]
				public string Caption
				{
					get
					{
						return string.Format("{0}: {1}", Root.GetDisplayName(), this.GetDisplayPath(true));
					}
				}
				#endregion
		
				#endregion

		/// <summary>
		/// Null, empty or any character from InvalidChars makes a name invalid.
		/// </summary>
		public static bool IsValidName(string name)
		{
			return !String.IsNullOrEmpty(name) && !(name.IndexOfAny(InvalidChars) > -1);
		}

		public static string GetValidName(string name)
		{
		 if(String.IsNullOrEmpty(name)) return name;
		 // The invalid characters, the dot included, are removed before the Replace runs, so that
		 // Replace has nothing left to change.
		 return name.Trim().Remove(InvalidChars).Replace('.', '_').Trim();
		}

		#region Clone

		public override ItemNode Clone()
		{
			// Child nodes are not copied; only this node's fields and a deep copy of the filters
			// are.
			var clone = new ExpressionNode(base.Name, this.Value)
				{
					DisplayName = this.DisplayName,
					Description = Description
				};
			if (_filters != null)
			{
				clone.FilterGroups = _filters.Clone();
			}
			return clone;
		}
		#endregion

		public Expression CreateExpression()
		{
			var expression = new Expression
			{
				Name = this.Name,
				DisplayName = this.DisplayName,
				Description = this.Description
			};
			if (_filters != null)
			{
				expression.FilterGroups = _filters.Clone();
			}
			return expression;
		}
	}
}
