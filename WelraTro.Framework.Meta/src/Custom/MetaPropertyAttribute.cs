/*
 * Supports customization of meta models in two parts. MetaPropertyAttribute flags XML-serialized
 * properties as system-dependent or customizable, and AttributeHelper builds lookup tables of
 * those flags once for each known meta type. CustomizationHelper converts, extracts, applies and
 * removes model extensions. Extraction clones a model, prunes every object not tagged with the
 * extension, and moves referenced terms into per-dictionary extensions; applying copies customized
 * objects and term dictionaries into a base model through the Copy* helpers. Removal and copying
 * walk the same tree (modules, dimensions and templates with their attributes and links, function
 * definitions, term dictionaries) through a DoIf1 predicate that chooses which objects and
 * property changes to act on, after which the model is fixed up and its ModelExtensions list is
 * rebuilt or appended to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace WelraTro.Framework.Meta.Custom {
	/// <summary>
	/// Marks a property with two flags that AttributeHelper reads. Both flags default to false, and
	/// they are only looked up on properties that also carry XmlAttributeAttribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class MetaPropertyAttribute : Attribute {
		public bool SystemDependent { get; set; }
		public bool Customizable { get; set; }
		public MetaPropertyAttribute() {
			SystemDependent = false;
			Customizable = false;
		}
		/// <summary>
		/// Shared instance returned by every lookup that finds no MetaPropertyAttribute. Its
		/// properties are settable, so changing them alters the result of every such lookup.
		/// </summary>
		public static MetaPropertyAttribute DefaultMetaProperty = new MetaPropertyAttribute();
	}

	/// <summary>
	/// The seven tables below are built during type initialization, so later GetMetaProperty calls
	/// only read dictionaries.
	/// </summary>
	public static class AttributeHelper {
		private static readonly IDictionary<string, MetaPropertyAttribute> MetaModelProperties = GetMetaPropertyDictionary(typeof(MetaModel));
		private static readonly IDictionary<string, MetaPropertyAttribute> MetaModuleProperties = GetMetaPropertyDictionary(typeof(MetaModule));
		private static readonly IDictionary<string, MetaPropertyAttribute> MetaDimensionProperties = GetMetaPropertyDictionary(typeof(MetaDimension));
		private static readonly IDictionary<string, MetaPropertyAttribute> DimensionAttributeProperties = GetMetaPropertyDictionary(typeof(DimensionAttribute));
		private static readonly IDictionary<string, MetaPropertyAttribute> LinkProperties = GetMetaPropertyDictionary(typeof(Link));
		private static readonly IDictionary<string, MetaPropertyAttribute> FunctionDefinitionProperties = GetMetaPropertyDictionary(typeof(FunctionDefinition));
		private static readonly IDictionary<string, MetaPropertyAttribute> TermDictionaryProperties = GetMetaPropertyDictionary(typeof(TermDictionary));

		/// <summary>
		/// Maps each public property of t that has an XmlAttributeAttribute to its
		/// MetaPropertyAttribute, or to DefaultMetaProperty when it has none. Properties without
		/// XmlAttributeAttribute are left out. Attributes are read with inheritance, and only the
		/// first of each kind counts.
		/// </summary>
		public static IDictionary<string, MetaPropertyAttribute> GetMetaPropertyDictionary(Type t) {
			var ret = new Dictionary<string, MetaPropertyAttribute>();
			foreach (PropertyInfo pi in t.GetProperties()) {
				object[] atts = pi.GetCustomAttributes(true);
				MetaPropertyAttribute metaProp = null;
				XmlAttributeAttribute xmlAtt = null;
				foreach (Attribute att in atts) {
					if (metaProp == null)
						metaProp = att as MetaPropertyAttribute;
					if (xmlAtt == null)
						xmlAtt = att as XmlAttributeAttribute;
				}
				if (xmlAtt != null)
					ret.Add(pi.Name, metaProp ?? MetaPropertyAttribute.DefaultMetaProperty);
			}
			return ret;
		}


		/// <summary>
		/// Uses the runtime type of mb, so a subclass contributes its own XmlAttribute properties
		/// as well.
		/// </summary>
		public static PropertyInfo[] GetXmlSerializeProperties(MetaBase mb) {
			return GetXmlSerializeProperties(mb.GetType());
		}

		/// <summary>
		/// Returns the public properties carrying XmlAttributeAttribute, in the order GetProperties
		/// gives them; this is the set XmlPropertiesEqual compares.
		/// </summary>
		public static PropertyInfo[] GetXmlSerializeProperties(Type t) {
			PropertyInfo[] allProps = t.GetProperties();
			var retList = new List<PropertyInfo>();
			foreach (PropertyInfo pi in allProps) {
				object[] attribObjs = pi.GetCustomAttributes(true);
				foreach (object atObj in attribObjs) {
					if ((Attribute)atObj is XmlAttributeAttribute) {
						retList.Add(pi);
					}
				}
			}
			return retList.ToArray();
		}

		/// <summary>
		/// Objects of different runtime types are never equal. Otherwise each XmlAttribute property
		/// is compared with object.Equals, which treats two nulls as equal and compares boxed
		/// values by value. Properties without XmlAttributeAttribute are ignored, so objects that
		/// differ only there count as equal.
		/// </summary>
		public static bool XmlPropertiesEqual(MetaBase mba, MetaBase mbb) {
			if (mba.GetType() != mbb.GetType())
				return false;

			foreach (PropertyInfo p in GetXmlSerializeProperties(mba)) {
				object oa = p.GetValue(mba, null);
				object ob = p.GetValue(mbb, null);
				if (!Equals(oa, ob))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Picks the table by the type's simple name, so a type matches only when its Name is one
		/// of the seven listed. For example, a subclass with another name gets DefaultMetaProperty
		/// for every property. An unknown property name also yields DefaultMetaProperty, never
		/// null.
		/// </summary>
		public static MetaPropertyAttribute GetMetaProperty(Type t, string propertyName) {
			IDictionary<string, MetaPropertyAttribute> props = null;
			switch (t.Name) {
				case "MetaModel": props = MetaModelProperties; break;
				case "MetaModule": props = MetaModuleProperties; break;
				case "MetaDimension": props = MetaDimensionProperties; break;
				case "DimensionAttribute": props = DimensionAttributeProperties; break;
				case "Link": props = LinkProperties; break;
				case "FunctionDefinition": props = FunctionDefinitionProperties; break;
				case "TermDictionary": props = TermDictionaryProperties; break;
			}
			MetaPropertyAttribute ret;
			if (props == null || !props.TryGetValue(propertyName, out ret))
				return MetaPropertyAttribute.DefaultMetaProperty;
			return ret;
		}

	}

	/// <summary>
	/// Application of customized model
	/// add extra objects
	/// apply changes
	/// </summary>
	public static class CustomizationHelper {

		/// <summary>
		/// Turns a customized model into a base model in place and returns the same instance; a
		/// model that is already a base model comes back untouched. Property changes and dictionary
		/// extensions are applied before the objects lose their extension marks, because after that
		/// step no object remains tagged to an extension.
		/// </summary>
		public static MetaModel ConvertToBaseModel(MetaModel model) {
			if (model.ModelType == ModelType.BaseModel)
				return model;

			// Apply any property changes as we'd want to remove these.
			model.ApplyPropertyChanges(true, true);

			// Apply any term dictionary extensions first as we want them reflected in the base dictionary
			// but don't merge them as they would be lost.
			model.ApplyDictionaryExtensions(false, true);

			// Remove the customized flag. We don't need it.
			model.GetCustomizedMetaObjects().ForEach(mbase => {
															 mbase.Customization = Customization.Standard;
															 mbase.ExtensionName = string.Empty;
														 });

			// Convert to base model
			model.ModelType = ModelType.BaseModel;
			// Description is reset to the model name, and ModelExtensions is replaced by a single
			// BaseModel entry for this model, built without a path argument.
			model.Description = model.Name;
			model.ModelExtensions.Clear();
			model.ModelExtensions.Add(new ModelExtensionInfo(model.Name, ModelType.BaseModel));
			return model;
		}

		/// <summary>
		/// Walks formula and displayName position by position. Where they differ and formula has
		/// '_', the display character is copied in and changed is set; any other difference returns
		/// formula as given. Example: "Net_Sales" with "Net Sales" yields "Net Sales" with changed
		/// true. displayName is read at every index reached, so it must be at least as long as
		/// formula unless an earlier mismatch returns first.
		/// </summary>
		static string ConvertAFormulaOrBasedOn(string formula, string displayName, out bool changed) {
			changed = false;
			char[] formulaChars = formula.ToCharArray();
			for (int i = 0; i < formulaChars.Length; i++) {
				char c = formulaChars[i];
				if (c != displayName[i]) {
					if (c == '_') {
						formulaChars[i] = displayName[i];
						changed = true;
					} else
						return formula;
				}
			}
			return new string(formulaChars);
		}


		/// <summary>
		/// Predicate used by RemoveObjects and CopyObjects to choose which objects and property
		/// changes to act on.
		/// </summary>
		public delegate bool DoIf1(MetaBase mbase);

		/// <summary>
		/// Removes every customized object and property change tagged with extName, then drops the
		/// ModelExtensions entries of that name. Standard objects and those tagged with other names
		/// stay.
		/// </summary>
		public static void RemoveExtension(MetaModel calsarix, string extName) {
			RemoveObjects(calsarix, mbase => mbase.Customization == Customization.Customized && mbase.ExtensionName == extName);
			for (int i = 0; i < calsarix.ModelExtensions.Count; i++)
				if (calsarix.ModelExtensions[i].Name == extName)
					calsarix.ModelExtensions.RemoveAt(i);
		}

		/// <summary>
		/// Rebuilds ModelExtensions from scratch. A base or customized model first gets an entry
		/// for itself with path; then each name in the UniqueList of customized objects' extension
		/// names gets a ModelExtension entry with an empty path.
		/// </summary>
		public static void GetModelExtensions(MetaModel calsarix, string path) {
			var uniqueExts = GetExtensionNames(calsarix.GetCustomizedMetaObjects());

			calsarix.ModelExtensions.Clear();

			// Add base model
			if (calsarix.ModelType == ModelType.BaseModel || calsarix.ModelType == ModelType.CustomizedModel)
				calsarix.ModelExtensions.Add(new ModelExtensionInfo(calsarix.Name, calsarix.ModelType, path));

			// Add extensions
			foreach (string modelExt in uniqueExts)
				calsarix.ModelExtensions.Add(new ModelExtensionInfo(modelExt, ModelType.ModelExtension, string.Empty));
		}

		public static WelraTro.Toolkit.UniqueList<string> GetExtensionNames(System.Collections.Generic.List<MetaBase> allCustomizedObjects) {
			var uniqueExts = new WelraTro.Toolkit.UniqueList<string>();
			allCustomizedObjects.ForEach(mbase => uniqueExts.Add(mbase.ExtensionName));
			return uniqueExts;
		}

		/// <summary>
		/// Calls Merge with the tag on each PropertyChange among the given objects; other objects
		/// are skipped.
		/// </summary>
		public static void MergePropertyChanges(System.Collections.Generic.List<MetaBase> allCustomizedObjects, string extensionTag) {
			allCustomizedObjects.FindAll(obj => obj is PropertyChange).ForEach(pchg => ((PropertyChange)pchg).Merge(extensionTag));
		}

		/// <summary>
		/// Re-tags every object whose ExtensionName is in extensionNames with extensionTag, so
		/// several extensions end up under one name.
		/// </summary>
		static void SetExtensionTag(System.Collections.Generic.List<MetaBase> allCustomizedObjects, System.Collections.Generic.List<string> extensionNames, string extensionTag) {
			allCustomizedObjects.FindAll(mbase => extensionNames.Contains(mbase.ExtensionName)).ForEach(mb => mb.ExtensionName = extensionTag);
		}

		/// <summary>
		/// Like GetModelExtensions, but keeps known paths. Each extension name in use reuses the
		/// Path of an existing entry with the same name when that path is non-empty, and otherwise
		/// takes path. Example: an existing entry ExtA with "a.xml" and path "b.xml" keep ExtA at
		/// "a.xml", while a name with no entry gets "b.xml". A new list is assigned, so entries for
		/// names no longer in use disappear.
		/// </summary>
		public static void RefreshModelExtensions(MetaModel calsarix, string path) {
			var extList = new List<ModelExtensionInfo>();

			// Add base model
			if (calsarix.ModelType == ModelType.BaseModel || calsarix.ModelType == ModelType.CustomizedModel)
				extList.Add(new ModelExtensionInfo(calsarix.Name, calsarix.ModelType, path));

			// Add extensions
			GetExtensionNamesUsed(calsarix).ForEach(extnm => {
				var modEx = calsarix.ModelExtensions.Find(m => m.Name == extnm);
				extList.Add(new ModelExtensionInfo(extnm, ModelType.ModelExtension, modEx != null && !string.IsNullOrEmpty(modEx.Path) ? modEx.Path : path));
			});
			calsarix.ModelExtensions = extList;
		}

		/// <summary>
		/// Collects the extension names of all customized objects in a UniqueList and returns it as
		/// a List.
		/// </summary>
		public static List<string> GetExtensionNamesUsed(MetaModel calsarix) {
			var uniqueExts = new WelraTro.Toolkit.UniqueList<string>();
			calsarix.GetCustomizedMetaObjects().ForEach(mbase => uniqueExts.Add(mbase.ExtensionName));
			return uniqueExts;
		}

		/// <summary>
		/// Re-tagging runs first. Merge is then called with the tag on every PropertyChange among
		/// the customized objects, whether it was re-tagged or not.
		/// </summary>
		public static void RenameModelExtensions(MetaModel calsarix, List<string> extensionNames, string extensionTag) {
			var allCustomizedObjects = calsarix.GetCustomizedMetaObjects();
			SetExtensionTag(allCustomizedObjects, extensionNames, extensionTag);
			MergePropertyChanges(allCustomizedObjects, extensionTag);
		}

		/// <summary>
		/// Folds the listed extension names into extensionTag on calsarix itself, so the source
		/// model changes too. The model is then cloned, and everything in the clone that does not
		/// contain the tag is pruned. Term dictionaries receive their referenced terms in an
		/// extension under the tag, and the result is typed ModelExtension with its extension list
		/// rebuilt for fileName.
		/// </summary>
		public static MetaModel ExtractModelExtension(MetaModel calsarix, System.Collections.Generic.List<string> extensionNames, string extensionTag, string fileName, string modifiedBy) {
			if (extensionNames != null && extensionNames.Count > 0)
				RenameModelExtensions(calsarix, extensionNames, extensionTag);

			// Now clone the model
			MetaModel extractedModel = MetaModel.Clone(calsarix, extensionTag);

			// Change Inmodule for each MetaDimension in a customized module
			foreach (MetaModule mmod in extractedModel.AllModules)
				if (mmod.Customization == Customization.Customized)
					foreach (MetaDimension mdm in mmod.MetaDimensions)
						if (mdm.Customization == Customization.Standard) {
							string newInModuleNames = mdm.InModuleNames;
							PropertyChange.SaveCustomChange(extensionTag, mdm, "InModuleNames", mdm.InModuleNames, newInModuleNames);
						}

			// Remove standard objects
			RemoveObjects(extractedModel, mbase => { mbase.Protected = mbase.ContainsExtension(extensionTag); return !mbase.Protected; });

			// Handle term dictionaries
			var termRefs = extractedModel.GetAllTermRefs(true);
			foreach (TermDictionary td in extractedModel.TermDictionaries) {
				TermDictionaryExtension tdx = null;
				if (td.TermDictionaryExtensions != null) {
					tdx = td.TermDictionaryExtensions.Find(ext => ext.ExtensionName == extensionTag);
				}
				// Reuses the dictionary's existing extension for the tag or creates one; either
				// way the extension is marked customized.
				if (tdx == null) {
					tdx = extractedModel.CreateTermDictionaryExtension(td);
					tdx.NotifyChange(ChangeType.ObjectAdded);
					tdx.ExtensionName = extensionTag;
				}
				tdx.Customization = Customization.Customized;
				// Each referenced key present in the base dictionary is copied into the extension,
				// overwriting any earlier value there, and the extension is flagged as modified.
				foreach (string space in termRefs) {
					if (td.Dictionary.ContainsKey(space)) {
						if (tdx.Dictionary.ContainsKey(space))
							tdx.Dictionary[space] = td.Dictionary[space];
						else
							tdx.Dictionary.Add(space, td.Dictionary[space]);
						tdx.IsModified = true;
					}
				}

				// Merge extensions into the base dictionary and then fix up the extended terms
				td.MergeDictionaryExtensions();
			}

			// Remove empty or irrelevant term dictionaries
			for (int i = extractedModel.TermDictionaries.Count - 1; i >= 0; i--) {
				TermDictionary td = extractedModel.TermDictionaries[i];
				if (td.Customization == Customization.Standard && td.ContainsExtension(extensionTag)) {
					td.Dictionary.Clear();
				} else if (td.Dictionary.Count == 0) {
					if (td.TermDictionaryExtensions == null || td.TermDictionaryExtensions.Count == 0)
						extractedModel.TermDictionaries.RemoveAt(i);
				}
			}

			// Fix references
			extractedModel.Fixup(false);

			// Set before RefreshModelExtensions, which therefore adds no base entry. The list then
			// holds only the extension names still in use, with fileName as the fallback path.
			extractedModel.ModelType = ModelType.ModelExtension;
			RefreshModelExtensions(extractedModel, fileName);

			return extractedModel;
		}

		/// <summary>
		/// Merges an extension model into baseModel in place. With overwrite, an earlier
		/// ModelExtension entry of the same name and its tagged objects are removed first, so
		/// reapplying replaces rather than stacks. Customized objects and every term dictionary are
		/// copied, the extension is recorded with mxi or a new info built from the extension's name
		/// and type, and Fixup(true) runs last, once all objects are in place.
		/// </summary>
		public static void ApplyModelExtension(MetaModel baseModel, MetaModel modelExtension, ModelExtensionInfo mxi = null, bool overwrite = true) {
			if (overwrite) {
				// If extension already exists, remove it
				var extInfo = baseModel.ModelExtensions.Find(ext => ext.ModelType == ModelType.ModelExtension && ext.Name == modelExtension.Name);
				if (extInfo != null)
					CustomizationHelper.RemoveExtension(baseModel, extInfo.Name);
			}

			// Copy everything from model extension.
			CopyObjects(modelExtension, baseModel, mbase => mbase.Customization == Customization.Customized || mbase is TermDictionary);

			var mxiNew = mxi ?? new ModelExtensionInfo(modelExtension.Name, modelExtension.ModelType);
			baseModel.ModelType = ModelType.CustomizedModel;
			baseModel.ModelExtensions.Add(mxiNew);

			// Merge references
			baseModel.Fixup(true);
		}

		/// <summary>
		/// Removes every object the predicate accepts and filters property changes on the model and
		/// on kept objects. Lists are walked backwards so RemoveAt leaves unvisited indexes intact,
		/// and a removed dimension or template is not descended into. An accepted term dictionary
		/// loses its accepted extensions, keeps only custom terms, and is removed only when no
		/// terms remain. The predicate is called on every visited object, so any side effect it has
		/// reaches each one.
		/// </summary>
		static void RemoveObjects(MetaModel model, DoIf1 doIf1) {

			// Remove property changes on the model itself
			RemovePropertyChanges(model, doIf1);

			// Remove modules
			for (int i = model.RootModules.Count - 1; i >= 0; i--) {
				MetaModule mm = model.RootModules[i];
				if (doIf1(mm))
					model.RootModules.RemoveAt(i);
				// A root module's property changes are filtered whether or not the module itself
				// was removed.
				RemovePropertyChanges(mm, doIf1);
				if (mm.PropertyChanges != null && mm.PropertyChanges.Count == 0) {
					mm.PropertyChanges = null;
				}
			}

			// Remove dimensions
			for (int i = model.MetaDimensions.Count - 1; i >= 0; i--) {
				MetaDimension dim = model.MetaDimensions[i];
				if (doIf1(dim)) {
					model.MetaDimensions.RemoveAt(i);
				} else {
					for (int j = dim.DimensionAttributes.Count - 1; j >= 0; j--) {
						DimensionAttribute attr = dim.DimensionAttributes[j];
						if (doIf1(attr))
							dim.DimensionAttributes.RemoveAt(j);
						RemovePropertyChanges(attr, doIf1);
					}
					for (int j = dim.AttributeTemplates.Count - 1; j >= 0; j--) {
						DimensionAttribute attr = dim.AttributeTemplates[j];
						if (doIf1(attr))
							dim.AttributeTemplates.RemoveAt(j);
						RemovePropertyChanges(attr, doIf1);
					}
					for (int j = dim.Links.Count - 1; j >= 0; j--) {
						Link l = dim.Links[j];
						if (doIf1(l))
							dim.Links.RemoveAt(j);
						RemovePropertyChanges(l, doIf1);
					}
					for (int j = dim.LinkTemplates.Count - 1; j >= 0; j--) {
						Link l = dim.LinkTemplates[j];
						if (doIf1(l))
							dim.LinkTemplates.RemoveAt(j);
						RemovePropertyChanges(l, doIf1);
					}
					RemovePropertyChanges(dim, doIf1);
				}
			}

			// Remove templates
			for (int i = model.Templates.Count - 1; i >= 0; i--) {
				MetaDimension dim = model.Templates[i];
				if (doIf1(dim)) {
					model.Templates.RemoveAt(i);
				} else {
					for (int j = dim.DimensionAttributes.Count - 1; j >= 0; j--) {
						DimensionAttribute attr = dim.DimensionAttributes[j];
						if (doIf1(attr))
							dim.DimensionAttributes.RemoveAt(j);
						RemovePropertyChanges(attr, doIf1);
					}
					for (int j = dim.AttributeTemplates.Count - 1; j >= 0; j--) {
						DimensionAttribute attr = dim.AttributeTemplates[j];
						if (doIf1(attr))
							dim.AttributeTemplates.RemoveAt(j);
						RemovePropertyChanges(attr, doIf1);
					}
					for (int j = dim.Links.Count - 1; j >= 0; j--) {
						Link l = dim.Links[j];
						if (doIf1(l))
							dim.Links.RemoveAt(j);
						RemovePropertyChanges(l, doIf1);
					}
					for (int j = dim.LinkTemplates.Count - 1; j >= 0; j--) {
						Link l = dim.LinkTemplates[j];
						if (doIf1(l))
							dim.LinkTemplates.RemoveAt(j);
						RemovePropertyChanges(l, doIf1);
					}
					RemovePropertyChanges(dim, doIf1);
				}
			}

			// Remove from the list of all modules
			for (int i = model.AllModules.Count - 1; i >= 0; i--) {
				MetaModule mm = model.AllModules[i];
				if (doIf1(mm))
					model.AllModules.RemoveAt(i);
			}

			// The function definitions in this model
			for (int i = model.FunctionDefinitions.Count - 1; i >= 0; i--) {
				FunctionDefinition fd = model.FunctionDefinitions[i];
				if (doIf1(fd))
					model.FunctionDefinitions.RemoveAt(i);
			}

			// Remove related translations
			for (int i = model.TermDictionaries.Count - 1; i >= 0; i--) {
				var td = model.TermDictionaries[i];
				if (doIf1(td)) {
					// Remove from list
					if (td.TermDictionaryExtensions != null) {
						for (int j = td.TermDictionaryExtensions.Count - 1; j >= 0; j--) {
							var tdx = td.TermDictionaryExtensions[j];
							if (doIf1(tdx))
								td.TermDictionaryExtensions.RemoveAt(j);
						}
					}
					// Keep custom terms
					td.KeepCustomTerms();

					// If no standard terms are left, remove dictionary
					if (td.Dictionary.Count == 0)
						model.TermDictionaries.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Removes accepted property changes back to front. An empty collection is set to null, the
		/// convention these helpers use for objects without changes.
		/// </summary>
		static void RemovePropertyChanges(MetaBase mb, DoIf1 doIf) {
			if (mb.PropertyChanges != null) {
				for (int i = mb.PropertyChanges.Count - 1; i >= 0; i--) {
					PropertyChange pc = mb.PropertyChanges[i];
					if (doIf(pc))
						mb.PropertyChanges.RemoveAt(i);
				}
				if (mb.PropertyChanges.Count == 0) {
					mb.PropertyChanges = null;
				}
			}
		}


		/// <summary>
		/// Copies from model1 into model2, matching targets by name. An accepted object is copied
		/// whole. For a rejected object, only accepted property changes (and, for dimensions and
		/// templates, accepted children) are copied onto the same-named target, and nothing is
		/// copied when no target exists. Accepted root modules are copied only when model2 has no
		/// root module of that name; the other copies go through AddOrOverwrite.
		/// </summary>
		static void CopyObjects(MetaModel model1, MetaModel model2, DoIf1 doIf1) {

			// Copy modules
			foreach (MetaModule mod in model1.RootModules) {
				if (doIf1(mod)) {
					if (!model2.RootModules.Contains(mod.Name))
						CopyModule(mod, model2);
				} else
					CopyPropertyChanges(mod, model2.FindMetaModule(mod.Name), doIf1);
			}

			// Copy dimensions
			foreach (MetaDimension dim in model1.MetaDimensions) {
				if (doIf1(dim)) {
					CopyDimension(dim, model2, model2.MetaDimensions);
				} else {
					MetaDimension d2 = model2.FindDimension(dim.Name);
					if (d2 != null) {
						foreach (DimensionAttribute da in dim.DimensionAttributes) {
							if (doIf1(da))
								CopyDimensionAttribute(da, d2, d2.DimensionAttributes);
							else
								CopyPropertyChanges(da, model2.FindAttribute(dim.Name, da.Name), doIf1);
						}
						foreach (DimensionAttribute da in dim.AttributeTemplates) {
							if (doIf1(da))
								CopyDimensionAttribute(da, d2, d2.AttributeTemplates);
							else
								CopyPropertyChanges(da, model2.FindAttributeTemplate(dim.Name, da.Name), doIf1);
						}
						foreach (Link lnk in dim.Links) {
							if (doIf1(lnk))
								CopyLink(lnk, d2, d2.Links);
							else
								CopyPropertyChanges(lnk, d2.FindLink(lnk.Name), doIf1);
						}
						foreach (Link lnk in dim.LinkTemplates) {
							if (doIf1(lnk))
								CopyLink(lnk, d2, d2.LinkTemplates);
							else
								CopyPropertyChanges(lnk, d2.FindLinkTemplate(lnk.Name), doIf1);
						}
						CopyPropertyChanges(dim, d2, doIf1);
					}
				}
			}

			// Copy templates
			foreach (MetaDimension dim in model1.Templates) {
				if (doIf1(dim)) {
					CopyDimension(dim, model2, model2.Templates);
				} else {
					MetaDimension d2 = model2.FindDimensionTemplate(dim.Name);
					if (d2 != null) {
						foreach (DimensionAttribute da in dim.DimensionAttributes) {
							if (doIf1(da))
								CopyDimensionAttribute(da, d2, d2.DimensionAttributes);
							else
								CopyPropertyChanges(da, d2.DimensionAttributes.TryToGet(da.Name), doIf1);
						}
						foreach (DimensionAttribute da in dim.AttributeTemplates) {
							if (doIf1(da))
								CopyDimensionAttribute(da, d2, d2.AttributeTemplates);
							else
								CopyPropertyChanges(da, model2.FindAttributeTemplate(dim.Name, da.Name), doIf1);
						}

						foreach (Link lnk in dim.Links) {
							if (doIf1(lnk))
								CopyLink(lnk, d2, d2.Links);
							else
								CopyPropertyChanges(lnk, d2.FindLink(lnk.Name), doIf1);
						}
						foreach (Link lnk in dim.LinkTemplates) {
							if (doIf1(lnk))
								CopyLink(lnk, d2, d2.LinkTemplates);
							else
								CopyPropertyChanges(lnk, d2.FindLinkTemplate(lnk.Name), doIf1);
						}
						CopyPropertyChanges(dim, d2, doIf1);
					}
				}
			}

			// Copy FunctionDefinitions
			foreach (FunctionDefinition fd in model1.FunctionDefinitions) {
				if (doIf1(fd))
					CopyFunctionDefinition(fd, model2);
				else
					CopyPropertyChanges(fd, model2.FindFunctionDefinition(fd.Name), doIf1);
			}

			// Copy translations
			foreach (TermDictionary td in model1.TermDictionaries) {
				// ApplyModelExtension's predicate accepts every TermDictionary, so this else
				// branch only matters for predicates that reject some dictionaries.
				if (doIf1(td)) {
					CopyTermDictionary(td, model2);
				} else {
					var d2 = model2.FindTermDictionary(td.Name);
					if (d2 != null && td.TermDictionaryExtensions != null) {
						for (int i = 0; i < td.TermDictionaryExtensions.Count; i++) {
							var ext = td.TermDictionaryExtensions[i];
							if (doIf1(ext))
								CopyTermDictionaryExtension(ext, d2);
						}
					}

					CopyPropertyChanges(td, d2, doIf1);
				}
			}

			// All done. Copy property changes on model
			CopyPropertyChanges(model1, model2, doIf1);
		}

		/// <summary>
		/// Does nothing when the target is missing. Otherwise it appends accepted changes to the
		/// target and sets an empty target collection to null.
		/// </summary>
		static void CopyPropertyChanges(MetaBase mb1, MetaBase mb2, DoIf1 doIf1) {
			if (mb2 != null) {
				if (mb1.PropertyChanges != null) {
					foreach (PropertyChange pchg in mb1.PropertyChanges) {
						if (doIf1(pchg))
							CopyPropertyChange(pchg, mb2);
					}
				}
				if (mb2.PropertyChanges != null && mb2.PropertyChanges.Count == 0) {
					mb2.PropertyChanges = null;
				}
			}
		}

		/// <summary>
		/// Builds the copy through the PropertyChange constructor with the new parent, creating the
		/// target's collection lazily.
		/// </summary>
		static void CopyPropertyChange(PropertyChange pchg, MetaBase newParent) {
			PropertyChange newpchg = new PropertyChange(pchg, newParent);
			if (newParent.PropertyChanges == null)
				newParent.PropertyChanges = new PropertyChangeCollection();
			newParent.PropertyChanges.Add(newpchg);
		}

		/// <summary>
		/// Registers the copy in both AllModules and RootModules through AddOrOverwrite, then
		/// points it at the target model.
		/// </summary>
		static void CopyModule(MetaModule mod, MetaModel model) {
			MetaModule newmod = new MetaModule(mod);
			model.AllModules.AddOrOverwrite(newmod);
			model.RootModules.AddOrOverwrite(newmod);
			newmod.Model = model;
		}

		/// <summary>
		/// Model is set on the new dimension before its children are copied, because
		/// CopyDimensionAttribute and CopyLink take their Model from the dimension passed in. All
		/// four child lists are copied regardless of customization. Every source property change is
		/// copied without a predicate, while an empty source collection is set to null, which
		/// modifies the source.
		/// </summary>
		static void CopyDimension(MetaDimension dim, MetaModel model, MetaDimensionCollection parentColl) {
			MetaDimension newdim = new MetaDimension(dim);
			newdim.ParentCollection = parentColl;
			parentColl.AddOrOverwrite(newdim);
			newdim.Model = model;
			foreach (DimensionAttribute da in dim.DimensionAttributes)
				CopyDimensionAttribute(da, newdim, newdim.DimensionAttributes);
			foreach (DimensionAttribute da in dim.AttributeTemplates)
				CopyDimensionAttribute(da, newdim, newdim.AttributeTemplates);
			foreach (Link lnk in dim.Links)
				CopyLink(lnk, newdim, newdim.Links);
			foreach (Link lnk in dim.LinkTemplates)
				CopyLink(lnk, newdim, newdim.LinkTemplates);
			if (dim.PropertyChanges != null) {
				if (dim.PropertyChanges.Count == 0) {
					dim.PropertyChanges = null;
				} else {
					foreach (PropertyChange pchg in dim.PropertyChanges)
						CopyPropertyChange(pchg, newdim);
				}
			}
		}

		/// <summary>
		/// The copy joins parentColl through AddOrOverwrite and is bound to the target dimension
		/// and its model. All source property changes follow, and an empty source collection is set
		/// to null.
		/// </summary>
		static void CopyDimensionAttribute(DimensionAttribute attr, MetaDimension dim, DimensionAttributeCollection parentColl) {
			DimensionAttribute newattr = new DimensionAttribute(attr);
			newattr.ParentCollection = parentColl;
			parentColl.AddOrOverwrite(newattr);
			newattr.Model = dim.Model;
			newattr.MetaDimension = dim;
			if (attr.PropertyChanges != null) {
				if (attr.PropertyChanges.Count == 0) {
					attr.PropertyChanges = null;
				} else {
					foreach (PropertyChange pchg in attr.PropertyChanges)
						CopyPropertyChange(pchg, newattr);
				}
			}
		}
		/// <summary>
		/// Works like CopyDimensionAttribute for links; the copy's FromDimension becomes the target
		/// dimension.
		/// </summary>
		static void CopyLink(Link lnk, MetaDimension dim, LinkCollection parentColl) {
			Link newlink = new Link(lnk);
			newlink.ParentCollection = parentColl;
			parentColl.AddOrOverwrite(newlink);
			newlink.Model = dim.Model;
			newlink.FromDimension = dim;
			if (lnk.PropertyChanges != null) {
				if (lnk.PropertyChanges.Count == 0) {
					lnk.PropertyChanges = null;
				} else {
					foreach (PropertyChange pchg in lnk.PropertyChanges)
						CopyPropertyChange(pchg, newlink);
				}
			}
		}

		/// <summary>
		/// The copy joins the target's FunctionDefinitions through AddOrOverwrite and is pointed at
		/// that model.
		/// </summary>
		static void CopyFunctionDefinition(FunctionDefinition funcDef, MetaModel model) {
			FunctionDefinition newfunc = new FunctionDefinition(funcDef);
			model.FunctionDefinitions.AddOrOverwrite(newfunc);
			newfunc.Model = model;
		}

		/// <summary>
		/// When the target has no dictionary of that name, the source instance itself, not a copy,
		/// is added and fixed up to the target model. Otherwise the two term sets are combined with
		/// TermStringDictionary.Union and assigned to the target. Extensions are then cloned onto
		/// whichever dictionary is the target.
		/// </summary>
		static void CopyTermDictionary(TermDictionary td, MetaModel model) {
			var targetTermD = model.FindTermDictionary(td.Name);
			if (targetTermD == null) {
				targetTermD = td;
				model.TermDictionaries.Add(targetTermD);
				targetTermD.Fixup(model, model.TermDictionaries);
			} else {
				targetTermD.Dictionary = TermStringDictionary.Union(targetTermD.Dictionary, td.Dictionary);
			}

			// Copy extensions
			if (td.TermDictionaryExtensions != null) {
				for (int i = 0; i < td.TermDictionaryExtensions.Count; i++)
					CopyTermDictionaryExtension(td.TermDictionaryExtensions[i], targetTermD);
			}
        }

		/// <summary>
		/// Clones the extension and points the clone at td and its model. td's extension collection
		/// is created lazily, and the clone is added through AddOrOverwrite.
		/// </summary>
		static void CopyTermDictionaryExtension(TermDictionaryExtension tdx, TermDictionary td) {
			var newTdx = tdx.Clone();
			newTdx.TermDictionary = td;
			newTdx.Model = td.Model;

			if (td.TermDictionaryExtensions == null)
				td.TermDictionaryExtensions = new TermDictionaryExtensionCollection();
			td.TermDictionaryExtensions.AddOrOverwrite(newTdx);
			newTdx.TermDictionary = td;
		}

		/// <summary>
		/// Reads a date and time from the last two parts of a version string. Build packs a year
		/// offset from 2023, a month and a day into one number, and Revision packs hour and minute.
		/// Example: Build 10315 gives year offset 1, month 3, day 15, and Revision 1430 gives hour
		/// 14, minute 30.
		/// </summary>
		public static DateTime DateTimeFromModelVersion(string version) {
			var ver = new Version(version);
			int vmajor = Convert.ToInt32(ver.Build);
			int vminor = Convert.ToInt32(ver.Revision);
			const int productDelta = 2023;
			// Out-of-range parts fall back to the first of January of the base year. For example,
			// "1.0" leaves Build at -1, which gives month 0, throws and falls back. A string that
			// Version cannot parse is not caught here.
			try {
				return new DateTime(productDelta + vmajor / 10000, (vmajor % 10000) / 100, vmajor % 100, vminor / 100, vminor % 100, 0);
			} catch (ArgumentOutOfRangeException) {
				return new DateTime(productDelta, 1, 1);
			}
		}
		/// <summary>
		/// Returns display text for each model type; any value not listed gives "Unknown".
		/// </summary>
		public static string ModelTypeText(ModelType mtype) {
			switch (mtype) {
				case ModelType.BaseModel: return "Base model";
				case ModelType.ModelExtension: return "Model extension";
				case ModelType.CustomizedModel: return "Customized model";
				case ModelType.RuntimeModel: return "Runtime model";
				default: return "Unknown";
			}
		}
	}
}
