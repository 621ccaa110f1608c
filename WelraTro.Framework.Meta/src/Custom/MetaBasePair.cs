using System;

namespace WelraTro.Framework.Meta.Custom
{
	/// <summary>
	/// Two MetaBase objects matching via TermRef.
	/// </summary>
	public class MetaBasePair
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="A">Object A.</param>
		/// <param name="B">Object B.</param>
		public MetaBasePair(MetaBase A, MetaBase B)
		{
			// MetaBaseA and MetaBaseB must be set before the result flags, because OnlyInA and
			// CustomizedA read them.
			MetaBaseA = A;
			MetaBaseB = B;
			// By default A wins when it exists only in A or is customized, and otherwise B wins,
			// so exactly one side starts selected. Both flags are settable later.
			AToResult = OnlyInA || CustomizedA;
			BToResult = !AToResult;
		}

		#region Properties

		/// <summary>
		/// Object A.
		/// </summary>
		public MetaBase MetaBaseA { get; set; }

		/// <summary>
		/// Object B.
		/// </summary>
		public MetaBase MetaBaseB { get; set; }

		/// <summary>
		/// Object type.
		/// </summary>
		public string ObjectType
		{
			get
			{
				// Expects at least one side to be non-null; with both null this throws a
				// NullReferenceException.
				if (MetaBaseA == null) return MetaBaseB.ObjectType;
				return MetaBaseA.ObjectType;
			}
		}

		/// <summary>
		/// Long ID (module name plus TermRef).
		/// </summary>
		public string LongName
		{
			get
			{
				if (MetaBaseA == null) return MetaBaseB.LongName;
				return MetaBaseA.LongName;
			}
		}

		/// <summary>
		/// Serializes the underlying objects to string and returns true if the serializations are not equal.
		/// </summary>
		public bool PropertiesNotEqual
		{
			get
			{
				// False for one-sided pairs, so only objects present in both models count as
				// changed.
				return MetaBaseA != null && MetaBaseB != null
					&& !AttributeHelper.XmlPropertiesEqual(MetaBaseA, MetaBaseB);
			}
		}

		/// <summary>
		/// Object found only in A.
		/// </summary>
		public bool OnlyInA
		{
			get
			{
				return MetaBaseA != null && MetaBaseB == null;
			}
		}

		/// <summary>
		/// Object found only in B.
		/// </summary>
		public bool OnlyInB
		{
			get
			{
				return MetaBaseA == null && MetaBaseB != null;
			}
		}

		/// <summary>
		/// True if object in A is externally customizable and customized.
		/// </summary>
		public bool CustomizedA
		{
			get
			{
				// A null side counts as not customized.
				return (MetaBaseA != null) && MetaBaseA.Customization == Customization.Customized;
			}
		}

		/// <summary>
		/// True if object in B is externally customizable and customized.
		/// </summary>
		public bool CustomizedB
		{
			get
			{
				return (MetaBaseB != null) && MetaBaseB.Customization == Customization.Customized;
			}
		}

		/// <summary>
		/// Use A.
		/// </summary>
		public bool AToResult { get; set; }

		/// <summary>
		/// Use B.
		/// </summary>
		public bool BToResult { get; set; }

		#endregion

		#region ToString

		/// <summary>
		/// Returns the long unique ID of the object as a string.
		/// </summary>
		/// <returns>TermRef string as of ITermReference.</returns>
		public override string ToString()
		{
			return LongName;
		}
		#endregion
	}
}
