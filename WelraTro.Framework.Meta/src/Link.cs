/*
 * Describes a join between two dimensions of the meta model: the From dimension owns the link
 * through a link collection, and the To dimension lists it in its ReverseLinks. XML carries only
 * names, so Fixup resolves the From and To dimensions and their attribute lists and records an
 * error when a piece is missing. Templates live in the From dimension's link templates; Expand
 * copies one, runs string replacement on it and applies its property changes. The Formula,
 * ExcludeFromDataManager, LinkType and ConfigName setters flag IsModified only on a real change,
 * and the rename handlers rewrite bracketed references inside Formula.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using WelraTro.Framework.Meta.Custom;

namespace WelraTro.Framework.Meta
{
    [XmlRoot("Link")]
    public sealed class Link : MetaBase, ILink
    {
        /// <summary>
        /// Name suffix that marks a link as generated; IsGenerated tests for it.
        /// </summary>
        internal const String ReverseSuffix = "_REVERSE";

        private string _fromName;
        /// <summary>
        /// Raw To name, which ToName falls back to while ToDimension is unresolved, for example
        /// after XML loading and before Fixup.
        /// </summary>
        private string _toName;
        private string _configName;
        private string _formula;
        private Boolean _excludeFromDataManager;
        private LinkType _linkType;
        private bool _isDefaultLink;

        /// <summary>
        /// Defaults are an empty formula and config name, a default left outer join, no property
        /// changes, and a link shown in the Data Manager grid.
        /// </summary>
        public Link()
        {
            _formula = string.Empty;
            _isDefaultLink = true;
            _linkType = LinkType.LeftOuterJoin;
            _configName = string.Empty;
            PropertyChanges = null;
            _excludeFromDataManager = false;
        }

        /// <summary>
        /// Copies the fields of another link onto the new one. The copy ends with no property
        /// changes; Expand applies the template's property changes to the copy separately.
        /// </summary>
        public Link(Link lnk)
            : base(lnk)
        {
            _fromName = lnk._fromName;
            FromDimension = lnk.FromDimension;
            FromAttributes = lnk.FromAttributes;

            ToDimension = lnk.ToDimension;
            ToDimensionName = lnk.ToDimensionName;
            ToAttributes = lnk.ToAttributes;
            ToAttributeNames = lnk.ToAttributeNames;

            ParentCollection = lnk.ParentCollection;

            PropertyChanges = lnk.PropertyChanges;

            FromAttributeNames = lnk.FromAttributeNames;
            // Takes the source's ToName, which is the resolved To dimension's name when there is
            // one, otherwise the raw name.
            _toName = lnk.ToName;

            ToAttributeNames = lnk.ToAttributeNames;
            Formula = lnk.Formula;
            IsDefaultLink = lnk.IsDefaultLink;
            LinkType = lnk.LinkType;

            ConfigName = lnk.ConfigName;
            PropertyChanges = null;
            ExcludeFromDataManager = lnk.ExcludeFromDataManager;
        }

        [XmlAttribute("formula")]
        [Description("A conditional RQL expression, using one or more attributes in the From dimension and one or more attributes in the To dimension. The RQL expression is parse and used to generate the JOIN part of an SQL.")]
        [Category("Common")]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string Formula
        {
            get { return _formula; }
            set
            {
                // An equal value returns early, so assigning the same formula again does not mark
                // the link modified.
                if (_formula == value) return;
                IsModified = true;
                _formula = value;
            }
        }

        [XmlAttribute("excludeFromDataManager")]
        [Description("Exclude the link from Data Manager grid.")]
        [Category("Common")]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        [DefaultValue(false)]
        public Boolean ExcludeFromDataManager
        {
            get { return _excludeFromDataManager; }
            set
            {
                if (_excludeFromDataManager == value) return;
                IsModified = true;
                _excludeFromDataManager = value;
            }
        }

        [XmlAttribute("linkType")]
        [Description("Determines which type of join to generate in a query using this link.")]
        [Category("Common")]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public LinkType LinkType
        {
            get { return _linkType; }
            set
            {
                if (_linkType == value) return;
                IsModified = true;
                _linkType = value;
            }
        }

        [XmlAttribute("configName")]
        [Description("Only for templates: If nonblank, must match a DimSegConfig name for the template to be expanded.")]
        [Category("Advanced")]
        [DefaultValue("")]
        public string ConfigName
        {
            get { return _configName; }
            set
            {
                if (_configName == value) return;
                IsModified = true;
                _configName = value;
            }
        }

        [XmlAttribute("isDefault")]
        [Description("This link is the default link from dimension 1 to dimension 2. In the present version, there is no support for more than one link between two dimensions (counting both directions).")]
        [Category("Advanced")]
        public bool IsDefaultLink
        {
            get { return _isDefaultLink; }
            set
            {
                // Unlike the other setters here, this one flags IsModified even when the value is
                // unchanged.
                IsModified = true;
                _isDefaultLink = value;
            }
        }

        [XmlAttribute("from")]
        [Description("From dimension")]
        [Browsable(false)]
        public string FromName
        {
            get
            {
                // The value is read from the resolved FromDimension, so it is empty until Fixup or
                // Expand sets the dimension; the name stored by the setter is not read here.
                if (FromDimension == null)
                    return string.Empty;
                return FromDimension.Name;
            }
            set { _fromName = value; }
        }

        [XmlAttribute("to")]
        [Browsable(false)]
        public string ToName
        {
            get
            {
                // Prefers the resolved dimension's name and falls back to the raw name, which is
                // what lets Fixup resolve ToDimension from it.
                if (ToDimension == null)
                    return _toName;
                return ToDimension.Name;
            }
            set { _toName = value; }
        }

        [XmlIgnore]
        [Browsable(false)]
        public string ToDimensionName
        {
            get
            {
                if (ToDimension == null)
                    return string.Empty;
                return ToDimension.Name;
            }
            set
            { 
                // Model comes from FromDimension, so FromDimension must be set first; without it
                // Model is null and this throws.
                ToDimension = Model.MetaDimensions.TryToGet(value);
            }
        }

        /// <summary>
        /// Raw attribute name list; Fixup builds FromAttributes and ToAttributes from the two lists
        /// only when both are non-empty.
        /// </summary>
        [XmlAttribute("fromAttrs")]
        [Browsable(false)]
        public string FromAttributeNames { get; set; }

        [XmlAttribute("toAttrs")]
        [Browsable(false)]
        public string ToAttributeNames { get; set; }
        
        [XmlAttribute("representedBy")]
        [Description("The name of the attribute displayed for this attribute in the Meta bar")]
        [Category("Read-Only")]
        [DefaultValue("")]
        public string RepresentedBy
        {
            get
            {
                // Name of RepresentedByAttribute, or empty when no attribute is found.
                DimensionAttribute rby = RepresentedByAttribute;
                if (rby != null)
                    return rby.Name;
                return string.Empty;
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public override MetaBase Parent
        {
            get { return FromDimension; }
        }

        [XmlIgnore]
        [Browsable(false)]
        public MetaDimension FromDimension { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public DimensionAttributeList FromAttributes { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public MetaDimension ToDimension { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public DimensionAttributeList ToAttributes { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public DimensionAttribute RepresentedByAttribute
        {
            // Picks, in order: the To dimension's first attribute whose LookupDisplay is
            // English_Business, else its first primary key not named in AutoCondition, else this
            // link's first To attribute. Null when there is no To dimension or none of these
            // exists.
            get
            {
                DimensionAttribute ret = null;
                if (ToDimension != null)
                {
                    ret = ToDimension.DimensionAttributes.Find(
                        delegate(DimensionAttribute a) { return a.LookupDisplay == (int) LookupDisplay.English_Business; });

                    if (ret == null && ToDimension != null)
                        ret = ToDimension.DimensionAttributes.Find(
                            delegate(DimensionAttribute a)
                            {
                                return a.AttributeType == DimensionAttributeType.PrimaryKey &&
                                       !ToDimension.AutoCondition.Contains(a.Name);
                            });

                    if (ret == null && ToAttributes != null &&
                        ToAttributes.Count > 0)
                        ret = ToAttributes[0];
                }
                return ret;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public LinkCollection ParentCollection { get; set;      }

        internal LinkType Reverse
        {
            // Join type as seen from the To side: left and right outer joins swap and any other
            // type comes back unchanged, so a LeftOuterJoin link read from its To dimension
            // becomes RightOuterJoin.
            get
            {
                switch (LinkType)
                {
                    case LinkType.LeftOuterJoin:
                        return LinkType.RightOuterJoin;
                    case LinkType.RightOuterJoin:
                        return LinkType.LeftOuterJoin;
                }
                return LinkType;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public bool IsTemplate 
        {
            get
            {
                // A link is a template when its owning collection is the From dimension's template
                // list; this throws when FromDimension is null.
                return ParentCollection == FromDimension.LinkTemplates;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public override MetaModel Model 
        {
            // Derived from FromDimension, and the setter discards its value, so only setting
            // FromDimension changes the model a link reports.
            get
            {
                if (FromDimension != null)
                    return FromDimension.Model;
                return null;
            }
            set { }
        }

        [Category("Read-Only")]
        public override string LongName
        {
            get
            {
                // Qualified as FromDimensionName.LinkName; Expand stores it as TemplateUsed on
                // each link made from a template.
                return FromDimension.Name + "." + name;
            }
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(ToName))
                return string.Format("{0}: '{1}' from {2}({3}) to {4}({5})",
                                     GetDisplayTypeName(true),
                                     Name, FromName, FromAttributeNames, ToName, ToAttributeNames);
            return string.Format("{0}: '{1}' from {2}({3}))",
                                 GetDisplayTypeName(true),
                                 Name, FromName, FromAttributeNames);
        }

        [XmlAttribute("custom")]
        [Description("Customization status")]
        [Category("Advanced")]
        [ReadOnly(true)]
        [DefaultValue(Customization.Standard)]
        public override Customization Customization
        {
            get
            {
                // A customized From or To dimension makes the link report Customized whatever its
                // own value is; the setter changes only the link's own field.
                if (FromDimension != null &&
                    FromDimension.Customization == Customization.Customized)
                    return FromDimension.Customization;
                if (ToDimension != null &&
                    ToDimension.Customization == Customization.Customized)
                    return ToDimension.Customization;
                return customization;
            }
            set
            {
                if (customization != value)
                {
                    customization = value;
                    IsModified = true;
                }
            }
        }

        [XmlIgnore]
        [Category("Read-Only")]
        public bool IsGenerated
        {
            // True for names ending in the suffix, e.g. 'Orders_REVERSE'; a null name throws.
            get { return name.EndsWith(ReverseSuffix); }
        }

        [XmlIgnore]
        [Browsable(false)]
        public override DisplayType DisplayType
        {
            get
            {
                // Depends on IsTemplate, so it also needs FromDimension to be set.
                if (!IsTemplate)
                    return DisplayType.Link;
                else
                    return DisplayType.LinkTemplate;
            }
        }

        public override MetaBase FindMatchingMetaObject(MetaModel model)
        {
            // Finds the counterpart in another model by first matching the From dimension there,
            // then looking the link up by name among that dimension's links or, for a template,
            // its link templates. Returns null when the dimension has no match.
            MetaDimension dim = (MetaDimension)FromDimension.FindMatchingMetaObject(model);
            if (dim == null)
                return null;
            if (!IsTemplate)
                return dim.FindLink(Name);
            return dim.FindLinkTemplate(Name);
        }

        public int CompareTo(Link link)
        {
            // Orders by sequence number first and falls back to the base comparison on ties;
            // LinkCollection.Sort and LinkList.Sort both use this.
            int ret = CompareSequenceNumber(link);
            if (ret != 0)
                return ret;
            return base.CompareTo(link);
        }

        public override bool ContainsExtension(String extensionTag)
        {
            // True when the link itself is customized with no extension name or with this one, or
            // when its property changes contain the extension. It reads the raw customization
            // field rather than the Customization property, so the From and To dimensions are
            // checked below under the same rule.
            if ((customization == Customization.Customized
                 && (String.IsNullOrEmpty(ExtensionName)
                     || ExtensionName == extensionTag ))
                || (PropertyChanges != null
                    && PropertyChanges.ContainsExtension(extensionTag)))
                return true;

            if (FromDimension.Customization == Customization.Customized
                && (String.IsNullOrEmpty(FromDimension.ExtensionName)
                    || FromDimension.ExtensionName == extensionTag))
                return true;

            return ToDimension != null
                && ToDimension.Customization == Customization.Customized
                && (String.IsNullOrEmpty(ToDimension.ExtensionName)
                    || ToDimension.ExtensionName == extensionTag);
        }

        public override void Remove(MetaBaseList removedObjects)
        {
            // Unhooks the link from the To dimension's reverse links and from its own collection,
            // records it in removedObjects when one is given, and marks it modified;
            // ParentCollection must be set or this throws.
            if (ToDimension != null)
                ToDimension.ReverseLinks.Remove(this);
            RemovePropertyChanges(removedObjects);
            if (removedObjects != null)
                removedObjects.Add(this);
            ParentCollection.Remove(this);
            RemoveTerm();
            IsModified = true;
        }

        public void SetForeignKey()
        {
            // Nothing happens before FromAttributes is built; after that every Group attribute
            // among the From attributes becomes a ForeignKey and other types are left alone.
            if (FromAttributes == null)
                return;
            foreach (DimensionAttribute attr in (
                from attr in FromAttributes
                where DimensionAttributeType.Group == attr.AttributeType
                select attr))
                attr.AttributeType = DimensionAttributeType.ForeignKey;
        }

        protected override void ChangeName(String newName)
        {
            String actualNewName = newName;
            // On a first naming, while name is still empty, or with no collection, the name is
            // used as given; otherwise the collection handles the rename and the name it returns
            // is stored.
            if (ParentCollection != null && !string.IsNullOrEmpty(name))
                actualNewName = ParentCollection.ChangeName(this, newName);
            base.ChangeName(actualNewName);
        }

        internal void Fixup(MetaDimension dim)
        {
            // Rebinds a deserialized link to its owning dimension: property changes are fixed up
            // or an empty list is dropped, ParentCollection is pointed at dim.Links, and the To
            // dimension and attribute lists are resolved. A missing To dimension or missing From
            // attributes is recorded with SetError and stops the remaining steps.
            Model = dim.Model;

            if (PropertyChanges != null)
            {
                if (PropertyChanges.Count == 0)
                    PropertyChanges = null;
                else
                    PropertyChanges.ForEach(
                        delegate(PropertyChange pchg) { pchg.Fixup(dim.Model, this); });
            }

            // Model comes from FromDimension, so this assignment must come before the To dimension
            // lookup below.
            FromDimension = dim;
            ParentCollection = dim.Links;
            // Cleared first so that ToName falls back to the raw name from XML rather than a stale
            // dimension's name.
            ToDimension = null;

            if (!string.IsNullOrEmpty(ToName))
            {
                ToDimension = Model.FindDimension(ToName);
                // Links owned by a template dimension are not registered as reverse links, so path
                // searches over ReverseLinks do not reach them.
                if (ToDimension != null && !FromDimension.IsTemplate)
                    ToDimension.ReverseLinks.TryToAdd(this);
            }

            if (ToDimension == null)
            {
                SetError(ErrorType.MissingLinkTo, ToName);
                return;
            }

            // With either name list missing, any attribute lists already set, such as those taken
            // over by the copy constructor, are kept and checked as they are.
            if (!string.IsNullOrEmpty(FromAttributeNames) && !string.IsNullOrEmpty(ToAttributeNames))
            {
                FromAttributes = new DimensionAttributeList(dim, FromAttributeNames);
                ToAttributes = new DimensionAttributeList(ToDimension, ToAttributeNames);
            }

            if (FromAttributes == null || FromAttributes.Count == 0)
            {
                SetError(ErrorType.MissingLinkFromAttributes);
                return;
            }

            if (ToAttributes == null || ToAttributes.Count == 0)
            {
                SetError(ErrorType.MissingLinkToAttributes);
            }
        }

        internal Link Expand(MetaDimension dim, WelraTro.Toolkit.IStringReplacer localReplacer)
        {
            // Builds a concrete link on dim from this template. The copy's name, display name,
            // formula, description and attribute-name lists pass through the replacer, and its
            // ToName is replaced and resolved in the model. It then replaces any link of the same
            // name in dim.Links, receives the template's property changes, and is returned.
            LinkCollection links = dim.Links;
            Link lnk = new Link(this) {Name = localReplacer.Replace(Name)};

            lnk.Replace(localReplacer);
            lnk.FromDimension = dim;
            lnk.FromName = dim.Name;
            lnk.ToName = localReplacer.Replace(ToName);
            // Resolved through the template's model, which comes from the template's own From
            // dimension.
            lnk.ToDimension = Model.FindDimension(lnk.ToName);
            lnk.TemplateUsed = LongName;

            // Removing first keeps one link per name, so expanding the same template again
            // replaces the earlier result.
            if (links.Contains(lnk.Name))
                links.Remove(lnk.Name);
            links.Add(lnk);
            lnk.ParentCollection = links;

            if (PropertyChanges != null)
                foreach (PropertyChange pchg in PropertyChanges)
                    pchg.Apply(lnk, localReplacer);

            return lnk;
        }

        internal void Replace(WelraTro.Toolkit.IStringReplacer replacer)
        {
            DefaultDisplayName = replacer.Replace(DefaultDisplayName);
            Formula = replacer.Replace(Formula);
            Description = replacer.Replace(Description);
            ToAttributeNames = replacer.Replace(ToAttributeNames);
            FromAttributeNames = replacer.Replace(FromAttributeNames);
        }

        internal void DimensionNameHasChanged(string oldName, string newName)
        {
            // Rewrites bracketed dimension references in Formula: renaming Cust to Customer turns
            // '[Cust].[Id]' into '[Customer].[Id]' and raises a change notice carrying the old and
            // new formula. A formula without the reference is left alone and no notice is sent.
            string oldDimRef = "[" + oldName + "]";
            if (!Formula.Contains(oldDimRef))
                return;
            string newDimRef = "[" + newName + "]";
            string actValue = Formula;
            // Going through the Formula setter also marks the link modified.
            Formula = Formula.Replace(oldDimRef, newDimRef);
            NotifyChange(ChangeType.PropertyChanged, "Formula", actValue, Formula);
        }

        internal void AttributeNameHasChanged(string dimensionName, string oldName, string newName)
        {
            // Only the fully qualified form is matched: with attribute Id of dimension Cust
            // renamed to Key, '[Cust].[Id]' becomes '[Cust].[Key]' while a bare '[Id]' stays as it
            // is.
            string oldDimAttrRef = "[" + dimensionName + "].[" + oldName+ "]";
            if (!Formula.Contains(oldDimAttrRef))
                return;
            string newDimAttrRef = "[" + dimensionName + "].[" + newName + "]";
            string actValue = Formula;
            Formula = Formula.Replace(oldDimAttrRef, newDimAttrRef);
            NotifyChange(ChangeType.PropertyChanged, "Formula", actValue, Formula);
        }
    }
}
