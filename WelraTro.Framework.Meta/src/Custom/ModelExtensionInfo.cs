/*
 * Describes a model or model extension by name, model type and optional path, and stores these as
 * XML attributes. The flags ignored by XML sort the entry by its ModelType. The named and unnamed
 * checks treat a null or empty name, or the literal "(unnamed)", as unnamed, which is the same
 * placeholder ToString returns.
 */
using System;
using System.ComponentModel;

namespace WelraTro.Framework.Meta.Custom
{
	[Serializable]
	public class ModelExtensionInfo
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ModelExtensionInfo()
		{
			Name = string.Empty;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ModelExtensionInfo(string name) : this(name, ModelType.ModelExtension, null) {}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="modelType">Model type</param>
		public ModelExtensionInfo(string name, ModelType modelType, string path = null)
		{
			Name = name;
			ModelType = modelType;
			// Path stays null when the caller gives no path.
			Path = path;
		}

		[System.Xml.Serialization.XmlAttribute("modelType")]
		public ModelType ModelType { get; set; }

		[System.Xml.Serialization.XmlAttribute("name")]
		public string Name { get; set; }

		/// <summary>
		/// With DefaultValue(""), XmlSerializer leaves the attribute out when Path is empty.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("path"), DefaultValue("")]
		public string Path { get; set; }

		/// <summary>
		/// Unknown and RuntimeModel count as neither a model nor an extension.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool IsModel { get { return ModelType == ModelType.BaseModel || ModelType == ModelType.CustomizedModel; } }

		[System.Xml.Serialization.XmlIgnore]
		public bool IsExtension { get { return ModelType == ModelType.ModelExtension; } }

		[System.Xml.Serialization.XmlIgnore]
		public bool IsNamedExtension { get { return IsExtension && !string.IsNullOrEmpty(Name) && Name != "(unnamed)"; } }

		[System.Xml.Serialization.XmlIgnore]
		public bool IsUnnamedExtension { get { return IsExtension && (string.IsNullOrEmpty(Name) || Name == "(unnamed)"); } }

		/// <summary>
		/// An empty name and the name "(unnamed)" both print as "(unnamed)".
		/// </summary>
		public override string ToString()
		{
			if (!string.IsNullOrEmpty(Name))
			{
				return Name;
			}
			return "(unnamed)";
		}
	}
}
