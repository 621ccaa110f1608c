/*
 * Describes a report parameter: its name, prompt, control type, data type, default value, lookup
 * source and a set of flags, serialized as XML attributes, along with named buttons and a
 * parameter list. The data type is held as a Type and written to XML as a string through
 * DataTypeName. Copies go through the copy constructor, which cleans the name with GetValidName.
 * ParameterCollection builds unique names the same way and compares two lists by name, AllowBlank
 * and LookupFilter only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using WelraTro.Reporting.Period;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Text;

namespace WelraTro.Reporting.Report.Definition
{
    /// <summary>
    /// XmlInclude and KnownType register the period types and the string and int arrays. This lets
    /// values of those types held in object-typed members such as Default be serialized and read
    /// back.
    /// </summary>
    [XmlInclude(typeof(PeriodInterval)), XmlInclude(typeof(PeriodUnit)), XmlInclude(typeof(string[])), XmlInclude(typeof(int[])), KnownType(typeof(PeriodInterval)), KnownType(typeof(PeriodUnit)), KnownType(typeof(string[])), KnownType(typeof(int[]))]
    [DebuggerDisplay("{Prompt} ({Source.Attribute}")]
    public class Parameter : INamedObject
    {
        DependencyCollection m_dependencies = new DependencyCollection();
        /// <summary>
        /// Not serialized directly; DataTypeName carries it to and from XML.
        /// </summary>
        Type m_dataType;

        /// <summary>
        /// KeepHistory, MultiSelection and LeavesOnly start true to match their DefaultValue(true).
        /// XmlSerializer omits values equal to the default and leaves them at the constructor value
        /// on read.
        /// </summary>
        public Parameter()
        {
            KeepHistory = true;
            MultiSelection = true;
            IsPeriod = false;
            LeavesOnly = true;
            Source = new ParameterSource();
        }

        /// <summary>
        /// Copies settings one by one. Source gets a new ParameterSource built from the source's,
        /// while Default refers to the same object. Columns is not copied, and the copy gets a new
        /// DependencyCollection. The name passes through GetValidName, so a copy may be named
        /// differently from its source.
        /// </summary>
        public Parameter(Parameter source)
        {
            Name = GetValidName(source.Name);
            Description = source.Description;
            Prompt = source.Prompt;
            Default = source.Default;
            LookupFilter = source.LookupFilter;
            LookupInit = source.LookupInit;
            Preselect = source.Preselect;
            m_dataType = source.GetDataType();
            Postback = source.Postback;
            ParameterType = source.ParameterType;
            CheckAll = source.CheckAll;
            Size = source.Size;
            AllowBlank = source.AllowBlank;
            Collapsed = source.Collapsed;
            LeavesOnly = source.LeavesOnly;
            MultiSelection = source.MultiSelection;
            IsPeriod = source.IsPeriod;
            KeepHistory = source.KeepHistory;
            Loop = source.Loop;
            Hidden = source.Hidden;
            Source = new ParameterSource(source.Source);
        }

        public Parameter(string name, string prompt)
            : this(name, prompt, typeof (string), ParameterType.Edit)
        {
        }

        public Parameter(string name, string prompt, Type dataType, ParameterType paramType)
            : this(name, prompt, dataType, paramType, false)
        {
        }

        public Parameter(string name, string prompt, Type dataType, ParameterType paramType, bool allowBlank)
            : this(name, null, prompt, dataType, paramType, allowBlank)
        {
        }

        /// <summary>
        /// Sets the same defaults as the parameterless constructor before applying the arguments.
        /// The shorter overloads chain here, filling in a null default and AllowBlank false; the
        /// two-argument form also supplies a string type with the Edit control.
        /// </summary>
        public Parameter(string name, object defaultValue, string prompt, Type dataType, ParameterType paramType, bool allowBlank = false)
        {
            KeepHistory = true;
            MultiSelection = true;
            IsPeriod = false;
            LeavesOnly = true;
            Source = new ParameterSource();

            Name = name;
            Prompt = prompt;
            Default = defaultValue;
            m_dataType = dataType;
            ParameterType = paramType;
            AllowBlank = allowBlank;
        }

        /// <summary>
        /// Compares source attribute, data type and control type only; name, prompt and flags may
        /// differ.
        /// </summary>
        public bool IsSubstituteEqual(Parameter other)
        {
            return Source.Attribute == other.Source.Attribute && GetDataType() == other.GetDataType() &&
                   ParameterType == other.ParameterType;
        }

        public static string GetValidName(string name)
        {
            // Null or empty is returned unchanged. Otherwise the trimmed name goes through the
            // Toolkit Remove extension with braces, parentheses and @, each dot becomes an
            // underscore, and the result is trimmed again.
            return !string.IsNullOrEmpty(name) ? name.Trim().Remove(new[] {'{', '}', '(', ')', '@'}).Replace('.','_').Trim() : name;
        }

        public virtual Parameter Clone()
        {
            return new Parameter(this);
        }

        /// <summary>
        /// Slider and UpDown never have a lookup; other types have one exactly when HasSource is
        /// true.
        /// </summary>
        public bool HasLookup
        {
            get
            {
                switch (ParameterType)
                {
                    case ParameterType.Slider:
                    case ParameterType.UpDown:
                        return false;
                    default:
                        return HasSource;
                }
            }
        }

        /// <summary>
        /// Tree also gives false; other types follow HasSource.
        /// </summary>
        public bool ReturnsSingleValue
        {
            get
            {
                switch (ParameterType)
                {
                    case ParameterType.Slider:
                    case ParameterType.UpDown:
                    case ParameterType.Tree:
                        return false;
                    default:
                        return HasSource;
                }
            }
        }

        public bool HasSource
        {
            // Needs both a Source object and a non-empty Source.Name.
            get { return Source != null && !string.IsNullOrEmpty(Source.Name); }
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public ParameterType ParameterType { get; set; }
        
        /// <summary>
        /// The getter writes fixed names for the two period types and otherwise System plus the
        /// simple type name, such as System.String or System.Int32[]. The setter maps the two fixed
        /// names back and hands anything else to Type.GetType, which returns null for a name it
        /// cannot resolve.
        /// </summary>
        [XmlAttribute("DataType")]
        public string DataTypeName
        {
            get
            {
                if (m_dataType == typeof(PeriodUnit))
                    return "WelraTro.PeriodUnit";
                if (m_dataType == typeof(PeriodInterval))
                    return "WelraTro.PeriodInterval";
                return "System." + m_dataType.Name;
            }
            set
            {
                switch (value)
                {
                    case "WelraTro.PeriodUnit":
                        m_dataType = typeof(PeriodUnit);
                        break;
                    case "WelraTro.PeriodInterval":
                        m_dataType = typeof(PeriodInterval);
                        break;
                    default:
                        m_dataType = Type.GetType(value);
                        break;
                }
            }
        }

        public void SetDataType(Type type)
        {
            m_dataType = type;
        }

        public Type GetDataType()
        {
            return m_dataType;
        }

        public string Description { get; set; }

        public object Default { get; set; }

        public string LookupFilter { get; set; }

        public ParameterSource Source { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]
        public Column[] Columns { get; set; }

        [IgnoreDataMember]
        [XmlAttribute]
        [DefaultValue(LookupInitType.None)]
        public LookupInitType LookupInit { get; set; }

        [XmlAttribute]
        [IgnoreDataMember]
        public string Preselect { get; set; }

        /// <summary>
        /// Empty rather than null when Columns is null.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public IEnumerable<string> ColumnNames => Columns?.Select(col => col.Name) ?? Enumerable.Empty<string>();

        [XmlIgnore]
        [IgnoreDataMember]
        public DependencyCollection Dependencies
        {
            get { return m_dependencies; }
        }

        [XmlAttribute]
        public string Prompt { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool Postback { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool CheckAll { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int Size { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool AllowBlank { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool Collapsed { get; set; }

        [XmlAttribute]
        [DefaultValue(true)]
        public bool LeavesOnly { get; set; }

        [XmlAttribute]
        [DefaultValue(true)]
        public bool MultiSelection { get; set; }

        [XmlAttribute]
        [DefaultValue(true)]
        public bool KeepHistory { get; set; }

        [XmlAttribute]
        public string Loop { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool Hidden { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsPeriod { get; set; }
    }

    public class ParameterButton : NamedObject
    {
        public ParameterButton() { }

        public ParameterButton(ParameterButton source) : this(source.Name, source.Text) { }

        public ParameterButton(string name, string text)
        {
            Name = name;
            Text = text;
        }

        [XmlAttribute]
        public string Text { get; set; }
    }

    public class ParameterButtonCollection : List<ParameterButton>
    {
        public void Add(string name, string text)
        {
            this.Add(new ParameterButton(name, text));
        }
    }

    [XmlRoot("Parameters")]
    public class ParameterCollection : NamedList<Parameter>
    {
        public ParameterCollection()
        {
        }

        public ParameterCollection(IEnumerable<Parameter> collection) : base(collection)
        {
        }

        /// <summary>
        /// Cleans the name like Parameter.GetValidName, then appends a space and a rising counter
        /// until Contains reports the name free. Example: with "Region" and "Region 1" taken,
        /// "Region" becomes "Region 2".
        /// </summary>
        public override string GetUniqueName(string initialName)
        {
            int inc = 0;
            var baseName = Parameter.GetValidName(initialName);
            var name = baseName;
            while (Contains(name))
            {
                name = string.Format("{0} {1}", baseName, ++inc);
            }
            return name;
        }

        /// <summary>
        /// Counts must be equal. Each parameter here then needs a same-named one in the other list
        /// with equal AllowBlank and LookupFilter. Other settings are not compared, and when names
        /// repeat only the first match in the other list is checked.
        /// </summary>
        public bool ContainsSameParametersAs(ParameterCollection otherParameterCollection)
        {
            if (Count != otherParameterCollection.Count)
                return false;

            return this.All(draftParameter =>
            {
                Parameter param = otherParameterCollection.FirstOrDefault(j => j.Name == draftParameter.Name);

                if (param == null)
                    return false;

                if (param.AllowBlank != draftParameter.AllowBlank)
                    return false;

                if (param.LookupFilter != draftParameter.LookupFilter)
                    return false;

                return true;
            });
        }
    }
}
