/*
 * Describes a report parameter owned by a dimension: its control type, lookup attribute, runtime
 * data type, default and prompt. PromptTerm wraps the parameter in a separate MetaBase whose
 * names, display text and term reference come from the parameter, so the prompt can be handled as
 * a term of its own. GetRuntimeType maps the stored RuntimeType to a CLR type. Parent, lookup
 * across models and removal all go through the owning MetaDimension.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Xml.Serialization;
using WelraTro.Framework.Meta;
using WelraTro.Framework.Meta.Custom;

namespace WelraTro
{
  namespace Meta
  {
    #region class MetaParameter
    public class MetaParameter : MetaBase
    {
      #region public members
      //------------------------------------------------------------------------------
      #region public properties

      [Category("Common")]
      [Description("Parameter control to be used in reports")]
      [XmlAttribute("parameterType")]
      public MetaParameterType ParameterType
      {
        get;
        set;
      }

      [Category("Common")]
      [Description("Attribute used for lookup")]
      [XmlAttribute("attribute")]
      public string Attribute { get; set; }

      [Category("Common")]
      [Description("C# datatype name")]
      [XmlAttribute("dataType")]
      public RuntimeType DataType { get; set; }

      [Category("Common")]
      [Description("Default value as SQL expression")]
      [XmlAttribute("default")]
      public string Default { get; set; }

      [Category("Common")]
      [Description("Default prompt for report parameter")]
      [XmlAttribute("prompt")]
      public string Prompt { get; set; }

      //------------------------------------------------------------------------------
      [XmlIgnore]
      public PromptTermReference PromptTerm {
        get {
          // A new wrapper is created on every read, so two reads never return the same instance.
          return new PromptTermReference(this);
        }
      }

      //------------------------------------------------------------------------------
      public override string LongName {
        get {
          // Parent is the owning dimension. For example, dimension "Customer" and parameter
          // "Region" give "Customer.Region".
          return Parent.Name + "." + Name;
        }
      }

      //------------------------------------------------------------------------------
      public override DisplayType DisplayType {
        get {
          return DisplayType.MetaParameter;
        }
      }
      
      //------------------------------------------------------------------------------
      
      [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
      public class PromptTermReference : MetaBase {

        private readonly MetaParameter _parentParameter;
        
        public PromptTermReference(MetaParameter parentParameter) {
          _parentParameter = parentParameter;
        }
        
        public override string Name {
          get {
            return _parentParameter.Name;
          }
        }
        
        public override string LongName {
          get { return _parentParameter.LongName; }
        }
        
        /// <summary>
        /// The prompt text is what appears as the wrapper's default display name.
        /// </summary>
        public override string DefaultDisplayName {
          get {
            return _parentParameter.Prompt;
          }
        }
        
        public override string TermRef {
          get {
            // Example: a parameter with long name "Customer.Region" gets the term reference
            // "Customer.Region.PE".
            return _parentParameter.LongName + ".PE";
          }
        }
        
        public override DisplayType DisplayType {
          get { return DisplayType.MetaParameterPrompt; }
        }
        
        public override MetaBase Parent {
          get {
            return _parentParameter;
          }
        }

        public override MetaBase FindMatchingMetaObject(MetaModel model) {
          // The parameter's counterpart in the other model is found first, and its prompt wrapper
          // is returned. The result is null when there is no counterpart.
          return (Parent.FindMatchingMetaObject(model) as MetaParameter)?.PromptTerm;
        }
        
        public override bool ContainsExtension(string extensionTag) {
          return Parent.ContainsExtension(extensionTag);
        }

        /// <summary>
        /// Has no effect. The wrapper is not held in any collection here, because PromptTerm builds
        /// a new one on each read.
        /// </summary>
        public override void Remove(MetaBaseList removedObjects)
        {
        }
      }
      #endregion
      //------------------------------------------------------------------------------

      //------------------------------------------------------------------------------
        #region public methods

        //------------------------------------------------------------------------------
        //DataType Property as Type
        public Type GetRuntimeType()
        {
            // Each listed RuntimeType maps to its CLR type. For example, Long gives Int64.
            switch (DataType)
            {
                case RuntimeType.Short:
                    return typeof(Int16);
                case RuntimeType.Int:
                    return typeof(Int32);
                case RuntimeType.Long:
                    return typeof(Int64);
                case RuntimeType.Float:
                    return typeof(float);
                case RuntimeType.Double:
                    return typeof(double);
                case RuntimeType.Decimal:
                    return typeof(decimal);
                case RuntimeType.Boolean:
                    return typeof(bool);
                case RuntimeType.DateTime:
                    return typeof(DateTime);
                case RuntimeType.String:
                    return typeof(string);
            }
            // Any value not handled above throws InvalidEnumArgumentException, naming the argument
            // "type".
            throw new InvalidEnumArgumentException("type", (int)DataType, typeof(RuntimeType));
        }
        #endregion
      #endregion
      //------------------------------------------------------------------------------
      #region protected methods
      //------------------------------------------------------------------------------
      public override bool ContainsExtension(string extensionTag)
      {
        // A parameter never reports belonging to an extension.
        return false;
      }

      //------------------------------------------------------------------------------
      public override MetaBase Parent {
        get { return MetaDimension; }
      }
      
      [XmlIgnore]
      [Browsable(false)]
      public MetaDimension MetaDimension { get; set; }

      public override MetaBase FindMatchingMetaObject(MetaModel model)
      {
        // The matching dimension in the other model is found first, then a parameter with the same
        // name in its Parameters. The result is null when either lookup fails.
        var dim = (MetaDimension)MetaDimension.FindMatchingMetaObject(model);
        return dim?.Parameters.Find(p => p.Name == Name);
      }

      public override void Remove(MetaBaseList removedObjects)
      {
        // The parameter is taken out of its dimension, recorded in removedObjects when that list
        // is given, and then flagged as modified.
        MetaDimension.Parameters.Remove(this);
        removedObjects?.Add(this);

        IsModified = true;
      }

      #endregion
      //------------------------------------------------------------------------------
      #region Operators etc
      public override string ToString()
      {
        // Example: a parameter named "Region" renders as "@Region (" followed by its ParameterType
        // and ")".
        return string.Format("@{0} ({1})", Name, ParameterType);
      }
      #endregion
    }
    #endregion
  } // namespace: Meta
} // namespace: WelraTro
