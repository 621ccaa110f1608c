/*
 * Describes a parameter definition and the choices for a dropdown, each choice being a key plus a
 * display name. The definition holds a key, a validation regex and message, a language string key,
 * visibility, a type name, an inheritance flag, a default value and the dropdown choices. The
 * constructor needs only the key, and the rest default to empty strings, Visible, "string", false
 * and null. DropdownValues is never set there, so it stays null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelraTro.Reporting
{
	public class ParameterTemplate
	{
		public string Key { get; set; }
		public string LanguageStringKey { get; set; }
		public string ValidationRegex { get; set; }
		public ParameterVisability Visability { get; set; }
		public string ValidationMessage { get; set; }
		public string Type { get; set; }
		public bool Inherit { get; set; }
		public string DefaultValue { get; set; }
		public IEnumerable<DropdownValue> DropdownValues { get; set; }

		public ParameterTemplate(
			string key,
			string validationRegex = "",
			string languageStringKey = "",
			string validationMessage = "",
			ParameterVisability visability = ParameterVisability.Visible,
			string type = "string",
			bool inherit = false,
			string defaultValue = null
			)
		{
			Key = key;
			ValidationRegex = validationRegex;
			LanguageStringKey = languageStringKey;
			ValidationMessage = validationMessage;
			Visability = visability;
			Type = type;
			Inherit = inherit;
			DefaultValue = defaultValue;
		}
	}

	public class DropdownValue
	{
		public string Key { get; set; }
		public string DisplayName { get; set; }
	}
}
