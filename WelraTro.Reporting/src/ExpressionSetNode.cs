using System;
using System.Linq;
using System.Xml.Serialization;

namespace WelraTro.Reporting
{
	/// <summary>
	/// Contains a list of expressions.
	/// </summary>
	public class ExpressionSetNode : ItemNode
	{
		/// <summary>
		/// Gets or sets the expression description.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets the unique Id for the expression set.
		/// </summary>
		public Guid Id { get; set; } = Guid.NewGuid();

		public ExpressionSetNode()
		{ }

		public ExpressionSetNode(string name, string displayName)
			: base(name, displayName)
		{ }

		#region Clone

		/// <summary>
		/// The clone gets a new Id from the initializer instead of copying this one.
		/// </summary>
		public override ItemNode Clone()
		{
			var clone = new ExpressionSetNode(Name, DisplayName) { Description = Description };
			clone.Nodes.AddRange(this.Nodes.Select(n => n.Clone()));
			return clone;
		}

		/// <summary>
		/// Unlike Clone, the Id is kept; Name is copied and DisplayName falls back to
		/// Name.
		/// </summary>
		public ExpressionSetInfo ToInfo()
		{
			var clone = new ExpressionSetInfo { Id = Id, Name = Name, Description = Description };
			clone.DisplayName = this.DisplayName ?? this.Name;
			clone.Nodes.AddRange(this.Nodes.Select(n => n.Clone()));
			return clone;
		}
		#endregion
	}
}
