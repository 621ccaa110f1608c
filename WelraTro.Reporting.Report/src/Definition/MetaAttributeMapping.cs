/*
 * Maps to a metadata attribute held as an AttributeInfo. Value reads its UniqueName and writing
 * Value parses a new one. ErrorText and DisplayText both turn on whether Value is null. Clone
 * rebuilds the attribute by parsing Value.
 */
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Report.Definition
{
	public class MetaAttributeMapping : AttributeMapping 
	{
		private AttributeInfo _lookupInfo;
		private readonly string _displayText;

		public MetaAttributeMapping() { }

		public MetaAttributeMapping(AttributeInfo attribute, string displayName)
		{
			_lookupInfo = new AttributeInfo(attribute);
            // The display text is set only here, for example "Region" becomes "{Region}".
            _displayText = '{' + displayName + '}';
		}
		
		public override string ErrorText
		{
			get
			{
				if (Value != null)
					return null;
				
				return "No attribute";
			}
		}

		public AttributeInfo AttributeInfo
		{
			get => _lookupInfo;
        }

		public override string Value
		{
			// The object cast forces a plain reference check, bypassing any == overload on
			// AttributeInfo.
			get => ((object)_lookupInfo == null) ? null : _lookupInfo.UniqueName;
            set => _lookupInfo = AttributeInfo.Parse(value, false);
        }

		public override string DisplayText
		{
			get
			{
				if (Value != null)
					return _displayText;
				
				return "???";
			}
		}

		public override AttributeMapping Clone()
		{
			return new MetaAttributeMapping { Name = Name, Value = Value, IsKey = IsKey };
		}
	}
}
