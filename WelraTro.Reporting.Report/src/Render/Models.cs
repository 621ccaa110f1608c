/*
 * Carries the inputs and outputs of report rendering. RenderArguments bundles execution data, an
 * optional template workbook, default values and Excel options, while RenderItem and RenderResult
 * hold the produced file content. RenderResult is serialized by data contract except for its
 * Replacer. RenderResults is a list of results that can also be looked up by format.
 */
namespace WelraTro.Reporting.Report.Render
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using WelraTro.Reporting.Report.Instance;
    using WelraTro.Toolkit;

    public class RenderArguments
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string[] Formats { get; set; }

        /// <summary>
        /// ExpandableObjectConverter lets a property grid expand the execute result into its
        /// members.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ExecuteResult Data { get; set; }

        public byte[] TemplateWorkbook { get; set; }

        public SerializableDictionary<string, object> DefaultValues { get; set; }

        public bool PreserveFormulas { get; set; }

        public bool ProtectNonInputCells { get; set; }

        public bool ReplaceIndirect { get; set; }
    }

    [DataContract]
    public class RenderItem
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Extension { get; set; }

        [DataMember]
        public byte[] Content { get; set; }
    }

    [DataContract]
    public class RenderResult
    {
        // dictionary keys
        public const string KEY_USER = "User";
        public const string KEY_EXTENSION = "Extension";

        #region Public Fields

        [DataMember]
        public NameValueItemCollection Keys { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public byte[] Content { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves Keys null; only the other two constructors create the key collection.
        /// </summary>
        public RenderResult() { }

        /// <summary>
        /// Sets Format but not Type, while the next constructor sets Type but not Format, so a
        /// result built this way carries only one of them unless the other is set later.
        /// </summary>
        public RenderResult(string fileName, RenderFormats format)
        {
            Keys = new NameValueItemCollection();
            FileName = fileName;
            Format = format;
        }

        public RenderResult(RenderTypes type, string fileName, IStringReplacer replacer = null)
        {
            Keys = new NameValueItemCollection();
            FileName = fileName;
            Type = type;
            Replacer = WelraTro.Toolkit.StringTemplate.StringTemplate.Clone(replacer);
        }

        #endregion

        #region Public Properties

        [DataMember]
        public RenderTypes Type { get; set; }

        [DataMember]
        public RenderFormats Format { get; set; }

        /// <summary>
        /// Not a data member, so it is not carried through serialization and is null on a
        /// deserialized result.
        /// </summary>
        public IStringReplacer Replacer { get; private set; }

        #endregion
    }

    [CollectionDataContract]
    public class RenderResults : List<RenderResult>
    {
        public RenderResults()
        {
        }

        public RenderResults(IEnumerable<RenderResult> results) : base(results)
        {
        }

        /// <summary>
        /// Returns the first result whose Format matches, or null if none does; later results with
        /// the same format are never returned here.
        /// </summary>
        public RenderResult this[RenderFormats format]
        {
            get { return this.FirstOrDefault(entry => entry.Format == format); }
        }
    }
}
