/*
 * A node in the model's module tree, holding SubModules, dimension and template lists and a
 * ParentModule; roots sit in the model's RootModules. Fixup attaches a module and its subtree to a
 * model, registering each in AllModules and setting each child's ParentModule, which Parent and
 * ParentList depend on. Name, RequiredObjects and removal set IsModified, and Remove detaches the
 * module from dimensions, its parent collection and AllModules.
 */
namespace WelraTro.Framework.Meta
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;
    using WelraTro.Toolkit;
    using WelraTro.Framework.Meta.Custom;

    [XmlRoot("MetaModule")]
    public class MetaModule : MetaBase
    {
        private string _requiredObjectList;

        public MetaModule()
        {
            this.SubModules = new MetaModuleCollection();
            this.MetaDimensions = new MetaDimensionList();
            this.DimensionTemplates = new MetaDimensionList();
            this.ParentModule = null;
            this._requiredObjectList = string.Empty;
            this.PropertyChanges = null;
        }

        /// <summary>
        /// Copies base data and RequiredObjects only; lists start empty with no parent, and
        /// children are not copied.
        /// </summary>
        public MetaModule(MetaModule mod)
            : base(mod)
        {
            this.SubModules = new MetaModuleCollection();
            this.MetaDimensions = new MetaDimensionList();
            this.DimensionTemplates = new MetaDimensionList();
            this.ParentModule = null;
            this._requiredObjectList = mod.RequiredObjects;
            this.PropertyChanges = null;
        }

        [XmlAttribute("reqObjects")]
        [Description("List of database objects used at runtime to verify that the module is valid. Format: <object>, <object>, ...  ")]
        [Category("Advanced")]
        [DefaultValue("")]
        [MetaProperty(Customizable = true, SystemDependent = true)]
        public string RequiredObjects
        {
            get { return this._requiredObjectList; }
            set
            {
                // An unchanged value leaves IsModified alone.
                if (value == this._requiredObjectList)
                {
                    return;
                }

                this.IsModified = true;
                this._requiredObjectList = value;
            }
        }

        #region Object Heirarchy

        [XmlIgnore]
        [Browsable(false)]
        public override MetaBase Parent
        {
            get
            {
                // A root module has no ParentModule, so its parent is the model.
                if (this.ParentModule != null)
                {
                    return this.ParentModule;
                }

                return this.Model;
            }
        }

        /// <summary>
        /// Kept out of XML; SubModules, lacking XmlIgnore, is written with the module.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public MetaDimensionList MetaDimensions { get; private set; }

        [XmlIgnore]
        [Browsable(false)]
        public MetaDimensionList DimensionTemplates { get; private set; }

        [Browsable(false)]
        public MetaModuleCollection SubModules { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public MetaModule ParentModule { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public MetaModuleCollection ParentList
        {
            // The collection holding this module; Remove takes it out of the same place.
            get
            {
                if (this.ParentModule != null)
                {
                    return this.ParentModule.SubModules;
                }

                return this.Model.RootModules;
            }
        }

        #endregion

        #region MetaBase Overrides

        [XmlIgnore]
        [Browsable(false)]
        public override DisplayType DisplayType
        {
            get { return DisplayType.Module; }
        }

        public override MetaBase FindMatchingMetaObject(MetaModel model)
        {
            // Returns null for every model, so modules are never matched.
            return null;
        }

        /// <summary>
        /// True when this module is customized with no extension name or with this tag, when its
        /// PropertyChanges contain the tag, or else when its dimensions or submodules do.
        /// </summary>
        public override bool ContainsExtension(string extensionTag)
        {
            bool containsExtension = this.customization == Customization.Customized
                                     && (String.IsNullOrEmpty(this.ExtensionName) || this.ExtensionName == extensionTag);

            if (!containsExtension && (this.PropertyChanges == null || !this.PropertyChanges.ContainsExtension(extensionTag)))
            {
                if (this.MetaDimensions.ContainsExtension(extensionTag))
                {
                    return true;
                }

                return this.SubModules.ContainsExtension(extensionTag);
            }

            return true;
        }

        #endregion

        public override void SetValid()
        {
            // Validity spreads through SubModules, not MetaDimensions.
            base.SetValid();
            foreach (MetaModule child in this.SubModules)
            {
                child.SetValid();
            }
        }

        protected override void ChangeName(string newName)
        {
            var renamedName = newName;
            // A first naming or a module outside a model skips the AllModules rename; otherwise
            // the name it returns is what gets stored.
            if (this.Model != null && !String.IsNullOrEmpty(this.name))
            {
                renamedName = this.Model.AllModules.ChangeName(this, renamedName);
            }

            base.ChangeName(renamedName);
            this.IsModified = true;
        }

        /// <summary>
        /// Must run before Parent, ParentList or ChangeName rely on Model.
        /// </summary>
        internal void Fixup(MetaModel m)
        {
            this.Model = m;
            this.Model.AllModules.Add(this);
            foreach (MetaModule child in this.SubModules)
            {
                child.ParentModule = this;
                child.Fixup(m);
            }

            if (this.PropertyChanges != null)
            {
                // An empty collection becomes null, so null alone means no changes; others fix up
                // each change against this model and module.
                if (this.PropertyChanges.Count == 0)
                {
                    this.PropertyChanges = null;
                }
                else
                {
                    this.PropertyChanges.ForEach(pchg =>
                    {
                        pchg.Fixup(this.Model, this);
                    });
                }
            }
        }

        /// <summary>
        /// RequiredObjects goes through its setter, so it marks the module modified only when the
        /// replaced text differs.
        /// </summary>
        internal void Replace(IStringReplacer replacer)
        {
            this.DefaultDisplayName = replacer.Replace(this.DefaultDisplayName);
            this.Description = replacer.Replace(this.description);
            this.RequiredObjects = replacer.Replace(this._requiredObjectList);
        }

        internal void Clear()
        {
            // Only SubModules are cleared; dimension lists stay.
            this.SubModules.Clear();
        }

        /// <summary>
        /// Scans only the model's top-level MetaDimensions for this module in InModules; a null
        /// removedObjects records nothing.
        /// </summary>
        public override void Remove(MetaBaseList removedObjects)
        {
            // Don't look under modules.
            foreach (MetaDimension dim in this.Model.MetaDimensions.Where(dim => dim.InModules.Contains(this)))
            {
                dim.RemoveInModule(this);
            }

            if (this.ParentModule == null)
            {
                this.Model.RootModules.Remove(this);
            }
            else
            {
                this.ParentModule.SubModules.Remove(this);
            }

            this.RemovePropertyChanges(removedObjects);
            if (removedObjects != null)
            {
                removedObjects.Add(this);
            }

            this.RemoveTerm();
            this.Model.AllModules.Remove(this);
            this.IsModified = true;
        }

        public int CompareTo(MetaModule mod)
        {
            // Sequence number decides; the base comparison breaks ties.
            int result = this.CompareSequenceNumber(mod);

            if (result != 0)
            {
                return result;
            }

            return base.CompareTo(mod);
        }
    }
}
