using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using WelraTro.Framework.Meta.Custom;

namespace WelraTro.Framework.Meta
{
    /// <summary>
    /// represents a collection of FunctionDefinition.
    /// </summary>

    [XmlRoot("FunctionDefinitions")]
    public class FunctionDefinitionCollection : MetaCollection<FunctionDefinition>
    {

        /// <summary>
        /// Sorts the elements of the collection.
        /// </summary>
        public void Sort()
        {
            Sort((functionDefinition1, functionDefinition2) => functionDefinition1.CompareTo(functionDefinition2));
        }
    }


    /// <summary>
    /// Represents a list of functionDefinitions.
    /// </summary>
    public class FunctionDefinitionList : MetaList<FunctionDefinition>
    {
        /// <summary>
        /// Initializes a new instance of the FunctionDefinitionList class.
        /// </summary>
        public FunctionDefinitionList() { }
    }
    /// <summary>
    /// Represents a period calculation.
    /// </summary>
    [XmlRoot("FunctionDefinition")]
    public class FunctionDefinition : MetaBase
    {
        public const string DateSuffix = "Date";

        

        /// <summary>
        /// Index 0 is the start suffix and index 1 is the end suffix; GetColumn depends on this
        /// order.
        /// </summary>
        internal static readonly string[] ColumnSuffixes = new string[] { "_From", "_To" };
        

        private string _periodExpression;
        
        /// <summary>
        /// Initializes a new instance of the FunctionDefinition class.
        /// </summary>
        public FunctionDefinition()
        {
            _periodExpression = string.Empty;
        }


        /// <summary>
        /// Initializes a new instance of the FunctionDefinition class using another FunctionDefinition.
        /// </summary>
        /// <param name="funcDef">The FunctionDefinition to copy.</param>
        public FunctionDefinition(FunctionDefinition funcDef) : base(funcDef)
        {
            _periodExpression = funcDef.PeriodExpression;
        }




        /// <summary>
        /// PeriodExpression period expression
        /// </summary>
        [XmlAttribute("periodExpr")]
        [Description("Period expression for PeriodCalc")]
        [Category("Advanced")]
        [DefaultValue("")]
        [Editor("WelraTro.MetaDesignerUI.PropertyEditors.TextPropertyEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [MetaProperty(Customizable = true)]
        public string PeriodExpression
        {
            get { return _periodExpression; }
            set
            {
                // Setting the same value does not mark the object modified.
                if (_periodExpression == value)
                    return;

                _periodExpression = value;
                IsModified = true;

            }
        }

        /// <summary>
        /// Gets the object under which this object resides (i.e., the parent object).
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override MetaBase Parent
        {
            get { return this.Model; }
        }

        /// <summary>
        /// Gets the collection of this object's siblings.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public FunctionDefinitionCollection ParentCollection
        {
            get { return this.Model.FunctionDefinitions; }
        }

        /// <summary>
        /// Gets the name of the column holding the start of the period.
        /// </summary>
        [Category("Read-Only")]
        public string StartColumn
        {
            get
            {
                return GetColumn(true);
            }
        }

        /// <summary>
        /// Gets the name of the column holding the end of the period.
        /// </summary>
        [Category("Read-Only")]
        public string EndColumn
        {
            get
            {
                return GetColumn(false);
            }
        }

        /// <summary>
        /// Gets the display type of this object.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override WelraTro.Framework.Meta.DisplayType DisplayType
        {
            get { return DisplayType.FunctionDefinition; }
        }

        /// <summary>
        /// returns a matching object in another model.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        /// <remarks>
        /// When multiple objects match, picks one of them arbitrarily.
        /// </remarks>
        public override MetaBase FindMatchingMetaObject(MetaModel model)
        {
            return model.FindFunctionDefinition(this.Name);
        }

        /// <summary>
        /// compare it with another functionDefinition
        /// </summary>
        /// <param name="fd">The other attribute to compare with</param>
        /// <returns></returns>
        public int CompareTo(FunctionDefinition fd)
        {
            // Definitions are ordered by sequence number first and by the base comparison only
            // when those are equal.
            int result = CompareSequenceNumber(fd);
            if (result != 0)
                return result;

            return base.CompareTo(fd);
        }

        /// <summary>
        /// determines whether any part of this object was modified for the specified (static model) extension
        /// </summary>
        /// <param name="extensionTag"></param>
        /// <returns></returns>
        public override bool ContainsExtension(string extensionTag)
        {
            // A customisation that has no extension name counts as belonging to every extension.
            if (customization == Customization.Customized &&
                    (string.IsNullOrEmpty(ExtensionName) || ExtensionName == extensionTag))
                return true;
            return (PropertyChanges != null && PropertyChanges.ContainsExtension(extensionTag));
        }

        /// <summary>
        /// Builds the column name from Name, for example "Ytd" gives "Ytd_From" for the start and
        /// "Ytd_To" for the end. Renaming the definition renames both columns.
        /// </summary>
        public string GetColumn(bool start)
        {
            return Name + ColumnSuffixes[start ? 0 : 1];
        }

        #region MetaBase Members

        /// <summary>
        /// Removes this object from the model.
        /// </summary>
        /// <param name="removedObjects">The collection to notify which objects were removed.</param>
        /// <remarks>
        /// Only delete a funcdef if its dimension is deleted.
        /// Be extemely careful if you consider other circumstances, because ExtendedTerms & others
        /// still need this functiondef.
        /// </remarks>
        public override void Remove(MetaBaseList removedObjects)
        {
            // Property changes are removed before the object leaves its collection, while
            // ParentCollection and Model can still be reached.
            RemovePropertyChanges(removedObjects);
            if (removedObjects != null) removedObjects.Add(this);
            this.RemoveTerm();
            this.ParentCollection.Remove(this);

            //if FunctionDefinition is deleted, model is modified.
            this.IsModified = true;
        }


        #endregion

        #region Internal Methods

        // Fixup is called after deserialization

        internal void Fixup(MetaModel calsarix, FunctionDefinitionCollection coll)
        {
            // Model must be set before the property changes are fixed up, because they are given
            // this Model.
            Model = calsarix;
            if (PropertyChanges == null) return;
            // An empty change list is reduced to null, so later checks only need to test for null.
            if (PropertyChanges.Count == 0)
            {
                PropertyChanges = null;
                return;
            }

            PropertyChanges.ForEach(
                pchg =>
                {
                    pchg.Fixup(Model, this);
                });

        }

        #endregion






    }
    #region GenericName match

    /// <summary>
    /// Pairs a dimension with some of its attributes.
    /// </summary>
    internal class GenericNameInfo
    {
        internal GenericNameInfo(MetaDimension dim, List<DimensionAttribute> attrs)
        {
            Dimension = dim;
            Attributes = attrs;
        }

        internal MetaDimension Dimension { get; }

        internal List<DimensionAttribute> Attributes { get; }
    }

    #endregion
}
