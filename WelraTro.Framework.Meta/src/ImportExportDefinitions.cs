/*
 * Keeps per-culture term dictionaries that map term reference keys such as "Dim.MN" or "Dim.Id.MT"
 * to display text, with named extension layers stacked on a base dictionary, and moves them to and
 * from tab-separated text. TermDictionary owns the base entries and an optional
 * TermDictionaryExtensionCollection; its GetValue checks the extensions in order before the base.
 * Fixup attaches a loaded dictionary to its MetaModel, unions the extension layers into the base
 * and points each extension back at its owner. Several members read Model, so it must be set
 * first. TermDictionaryHelper writes and reads rows laid out as extension, name, type,
 * BasedOn/Formula, default display name, then one column per dictionary; rows marked "*" feed base
 * dictionaries and all other rows feed extensions.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System;
using System.Linq;
using WelraTro.Toolkit;
using System.IO;
using System.Text;
using System.Xml.Serialization;
namespace WelraTro.Framework.Meta
{
    [XmlRoot("TermDictionary")]
    public class TermDictionary : MetaBase, ITermDictionary
		{
        /// <summary>
        /// Starts as the current culture; replaced through Culture or CultureName.
        /// </summary>
        protected System.Globalization.CultureInfo culture;
        /// <summary>
        /// Written by Fixup and by the ParentCollection setter; the ParentCollection getter reads
        /// Model.TermDictionaries instead of this field.
        /// </summary>
        protected TermDictionaryCollection parentCollection;
        protected TermStringDictionary dictionary;
        /// <summary>
        /// Null whenever there are no extension layers: Fixup and ApplyDictionaryExtensions turn an
        /// empty collection back into null, so every reader tests for null first.
        /// </summary>
        protected TermDictionaryExtensionCollection termDictionaryExtensions;

        public TermDictionary()
        {
            culture = System.Globalization.CultureInfo.CurrentCulture;
            dictionary = new TermStringDictionary();
            termDictionaryExtensions = null;
            
        }
        
        /// <summary>
        /// Copies the culture and takes a new TermStringDictionary built from the source entries;
        /// extensions are left null here and copied by Clone.
        /// </summary>
        public TermDictionary(TermDictionary tdict) : base(tdict)
        {
            culture = tdict.Culture;
            dictionary = new TermStringDictionary(tdict.Dictionary);
            termDictionaryExtensions = null;
            
        }
        
        
        #region Properties
        
        /// <summary>
        /// Serialized as an attribute. The setter builds a new CultureInfo, so an unknown name
        /// throws, and an empty name gives the invariant culture.
        /// </summary>
        [XmlAttribute("culture"), Description("Culture name"), DefaultValue(""), Browsable(false)]
        public string CultureName
        {
            get {
                   return culture.Name;
            }
            set {
                   culture = new System.Globalization.CultureInfo(value);
            }
        }
        
        [Browsable(false)]
        [XmlIgnore]
        public override MetaBase Parent
        {
            // A dictionary hangs directly off its model.
            get { return Model; }
        }
        
        [XmlIgnore]
        [Browsable(false)]
        public override MetaModel Model { get; set; }
        
        [XmlIgnore]
        [Browsable(false)]
        public TermDictionaryCollection ParentCollection
		    {
		       			// Both accessors dereference Model, so they throw until Fixup or the Model
		       			// setter has attached the dictionary.
		       			get
                    {
        					      return Model.TermDictionaries;
        				  }
		        set
            {
        					     parentCollection = Model.TermDictionaries;
        				}
        }
        
        [XmlIgnore, Category("Advanced")]
        public System.Globalization.CultureInfo Culture
		     
		      {
				       get { return culture; }
				       set { culture = value; }
		    }
		
		[XmlElement(ElementName="Dictionary"), Browsable(false)]
        public TermStringDictionary Dictionary
		{
				get { return dictionary; }
				set { dictionary = value; }
		
		}
		 
		 
		/// <summary>
		/// Not marked XmlIgnore, so extension layers are serialized together with the dictionary.
		/// </summary>
		[Browsable(false)]
        public TermDictionaryExtensionCollection TermDictionaryExtensions
		{
		    get { return termDictionaryExtensions; }
		    set { termDictionaryExtensions = value; }
		}
		
		
		[XmlIgnore, Browsable(false)]
		public override DisplayType DisplayType
		{
		    get { return DisplayType.TermDictionary; }
		
		}
		
		
		#endregion
		
		
			
		
		 #region Operations
        
        
        /// <summary>
        /// Matches by Name, which lets the same dictionary be found in another model.
        /// </summary>
        public override MetaBase FindMatchingMetaObject(MetaModel model)
        {
            return model.FindTermDictionary(Name);
        }
        
        
        public void Clear()
		    {
				    dictionary.Clear();
		    }
		
            
        
        /// <summary>
        /// The copy constructor already builds a new dictionary, which is then replaced by
        /// dictionary.Clone(). Each extension is cloned one by one, and the clone's collection is
        /// created only when the first one arrives, so a source without extensions gives a clone
        /// with null. The cloned extensions still point at this instance until Fixup re-points them
        /// at the clone. Passing fixup true requires Model to be set, because ParentCollection
        /// reads it.
        /// </summary>
        public TermDictionary Clone(bool fixup)
        {
             TermDictionary clone = new TermDictionary(this);
             clone.Dictionary = dictionary.Clone();
             if (termDictionaryExtensions != null)
               {
        					  foreach (TermDictionaryExtension termDictionaryExtension in termDictionaryExtensions)
        					  {
        						    if (clone.TermDictionaryExtensions == null)
        							      clone.TermDictionaryExtensions = new TermDictionaryExtensionCollection();
        						       clone.TermDictionaryExtensions.Add(termDictionaryExtension.Clone());
                   }
               }
             if (fixup)
				          clone.Fixup(Model, ParentCollection);        
            
             return clone;
        
        
        }
		
		/// <summary>
		/// Behaviour depends on Model.ChangeMode. In Base mode the whole dictionary is replaced. In
		/// Custom mode only the differences from the base go into the extension named
		/// extensionName. Example: base {"A.MN":"Sales"} and dict {"A.MN":"Revenue","B.MN":""}
		/// store A.MN=Revenue in the extension, and B.MN is skipped because it is empty and not yet
		/// there. An incoming value equal to the base removes its key from the extension. An
		/// extension left empty is dropped.
		/// </summary>
		public void Update(TermStringDictionary dict, string extensionName)
		{
		   if (Model.ChangeMode == ChangeMode.Base)
		        this.Dictionary = dict;
		   if (Model.ChangeMode == ChangeMode.Custom)
		   {
		   		TermDictionaryExtension ext = TermDictionaryExtensions?.Find(tdx => tdx.ExtensionName == extensionName);
				if (ext == null)
				{
					ext =Model.CreateTermDictionaryExtension(this);
					ext.ExtensionName = extensionName;
				}

				TermStringDictionary cdict = ext.Dictionary;
		   		foreach(string key in dict.Keys)
				{
		   		    // Empty keys are never stored as customizations.
		   		    if (string.IsNullOrEmpty(key))
						continue;
		   			// A key counts as customized when the base lacks it or holds a different
		   			// value.
		   			if (!dictionary.ContainsKey(key) || dictionary[key] != dict[key])
					{
						if (cdict.ContainsKey(key))
							cdict[key] = dict[key];
						else if (!string.IsNullOrEmpty(dict[key]))
						    cdict.Add(key, dict[key]);
					}
					else if (cdict.ContainsKey(key))
						cdict.Remove(key);
				}
				if (cdict.Count == 0)
				    TermDictionaryExtensions.Remove(ext);

		   }
		   
		
		}
		
		
		/// <summary>
		/// Returns true when this dictionary is itself customized, with no extension name or a
		/// matching one, or when its property changes or any extension layer report the tag.
		/// </summary>
		public override bool ContainsExtension(string extensionTag)
		{
		        if (this.customization == Customization.Customized &&  (string.IsNullOrEmpty(this.ExtensionName) || this.ExtensionName == extensionTag))
				        return true;
				        
				if (PropertyChanges != null)    
				     if (PropertyChanges.ContainsExtension(extensionTag))
				        return true;
						if (this.TermDictionaryExtensions != null)
				    if (this.TermDictionaryExtensions.ContainsExtension(extensionTag))
				        return true;
				return false;
		}
		
		        
        /// <summary>
        /// Attaches the model and the owning collection. An empty extension collection is
        /// normalized to null. Otherwise every extension is unioned into the base dictionary
        /// without being removed; remove is false and the count is non-zero, so the collection
        /// survives for the ForEach that points each extension back at this dictionary. Property
        /// changes get the same empty-to-null treatment and are then fixed up against this
        /// dictionary.
        /// </summary>
        internal void Fixup(MetaModel calsarix, TermDictionaryCollection coll)
        {
            Model = calsarix;
            parentCollection = coll;
            
	   	   	    if (TermDictionaryExtensions != null)
			    {
				    if (TermDictionaryExtensions.Count == 0)
				         TermDictionaryExtensions = null;
				    else
				    {
                        ApplyDictionaryExtensions(false, false);
					    TermDictionaryExtensions.ForEach(ttdx => 
					    {
					    		ttdx.TermDictionary = this;
					    		ttdx.Model = Model;
					    });
		    	   }			
    	        }
            
	    	if (PropertyChanges != null)
		    {
				   if (PropertyChanges.Count == 0)
						PropertyChanges = null;
						else
						PropertyChanges.ForEach(pchg => {
							   		pchg.Fixup(Model, this);
						});
		    }
            
            
        }
            
         /// <summary>
         /// A null or empty name matches the first extension. The result is null when there are no
         /// extensions or no match.
         /// </summary>
         public TermDictionaryExtension FindExtension(string extensionName)
         {
             return TermDictionaryExtensions?.FirstOrDefault(tde => string.IsNullOrEmpty(extensionName) || extensionName == tde.ExtensionName);
         }
        
         /// <summary>
         /// Walks backwards so that RemoveAt(i) never shifts an index still to be visited.
         /// customizedOnly restricts the merge to Customized extensions, and remove deletes each
         /// merged one. The result of TermStringDictionary.Union is assigned to Dictionary,
         /// replacing the base instance.
         /// </summary>
         public void ApplyDictionaryExtensions(bool customizedOnly, bool remove)
		 {
		      if (TermDictionaryExtensions == null)
				    return;
			  for (int i=TermDictionaryExtensions.Count -1; i>=0; i--)
		      {
				     TermDictionaryExtension ext = TermDictionaryExtensions[i];
					 if (!customizedOnly || ext.Customization == Customization.Customized)
					 {
					    Dictionary = TermStringDictionary.Union(ext.Dictionary, Dictionary);
					    if (remove)
							TermDictionaryExtensions.RemoveAt(i);
					 }
			   }
		   // Keeps the rule that an empty collection is stored as null.
		   if (TermDictionaryExtensions.Count == 0)
				 TermDictionaryExtensions = null;
		 }
		 
		 /// <summary>
		 /// Folds extensions that share an ExtensionName into the earliest one. Example: for [X1,
		 /// X2, X3] all named "X", i=2 unions X3 into X2 and removes X3, then i=1 unions X2 into X1
		 /// and removes X2, which leaves only X1. The break stops after the first earlier match,
		 /// and the chain of passes covers any further duplicates.
		 /// </summary>
		 public void MergeDictionaryExtensions()
		 {
		 	  if (TermDictionaryExtensions == null)
				    return;
		 	  for (int i = TermDictionaryExtensions.Count-1; i >= 0; i--)
		 	  {
		 	  		TermDictionaryExtension ext = TermDictionaryExtensions[i];
		 	  		for (int j = i-1; j >= 0; j--)
		 	  		{
		 	  			TermDictionaryExtension ext1 = TermDictionaryExtensions[j];
						if (ext1.ExtensionName == ext.ExtensionName)
						{
						   ext1.Dictionary = TermStringDictionary.Union(ext.Dictionary, ext1.Dictionary);
						   termDictionaryExtensions.Remove(ext);
						   break;
						}
						
		 	  		}
		 	  }			
		 }
		 
		
		/// <summary>
		/// Orders by sequence number first; the base comparison breaks ties.
		/// </summary>
		public int CompareTo(TermDictionary dict)
		{
		    int compResult = CompareSequenceNumber(dict);
			if (compResult != 0)
				return compResult;
			else
			    return base.CompareTo(dict);
		}
		
		
		/// <summary>
		/// Extensions take precedence in collection order, and the first one containing the key
		/// wins even if its value is empty. Only then does the base dictionary answer.
		/// </summary>
		public string GetValue(string key)
		{
		    string result; 
		    if (TermDictionaryExtensions != null)
				foreach (TermDictionaryExtension termDict in TermDictionaryExtensions)
					if (termDict.Dictionary.TryGetValue(key, out result))
						return result;
			dictionary.TryGetValue(key, out result);
			return result;
		}

        /// <summary>
        /// Looks only at the base dictionary, not the extensions. A whitespace-only value is
        /// reported as missing, with value set to null.
        /// </summary>
        public bool TryGetValue(string key, out string value)
        {
          bool ret = dictionary.TryGetValue(key, out value);
          if (ret && string.IsNullOrWhiteSpace(value))
          {
                value = null;
                return false;
          }
          return ret;
        }
		
		
		/// <summary>
		/// Adds a missing key; replaces an existing key only when overwrite is set. Returns whether
		/// anything was stored.
		/// </summary>
		public bool SetValue(string key, string term, bool overwrite)
		{
		    if (!dictionary.ContainsKey(key))
		    {
		        dictionary.Add(key, term);
				return true;
		    }
		    else if (overwrite)
			{
		        dictionary[key] = term;
				return true;
			}
			else
				return false;
		}
		
		/// <summary>
		/// Tries the full TermRef first and falls back to ShortTermRef. The display name is changed
		/// only when one of them gives non-empty text.
		/// </summary>
		internal void SetDisplayName(MetaBase mb)
        {
            string term = GetValue(mb.TermRef);
			if (string.IsNullOrEmpty(term))
				term = GetValue(mb.ShortTermRef);
            if (!string.IsNullOrEmpty(term))
                mb.DefaultDisplayName = term;
        }
        
        /// <summary>
        /// The opposite direction to SetDisplayName: copies a non-empty DefaultDisplayName into the
        /// dictionary under TermRef.
        /// </summary>
        internal void GetDisplayName(MetaBase mb, bool overwrite)
        {
            string dispName = mb.DefaultDisplayName;
            if (!string.IsNullOrEmpty(dispName))
                SetValue(mb.TermRef, dispName, overwrite);
        }
        
        
        
        public bool Contains(string key)
        {
            return dictionary.ContainsKey(key);
        }

        public void Remove(string key)
		     {
				     if (Dictionary.ContainsKey(key))
		             dictionary.Remove(key);
		     }

        /// <summary>
        /// Detaches from the model collection and its property changes, records itself in
        /// removedObjects when a list is given, and marks the dictionary modified.
        /// </summary>
        public override void Remove(MetaBaseList removedObjects)
        {
            ParentCollection.Remove(this);
            RemovePropertyChanges(removedObjects);
            if (removedObjects != null)
                removedObjects.Add(this);
            RemoveTerm();
            IsModified = true;
        }
        
        
		/// <summary>
		/// Only for mini-table dimensions. Each entry's text goes under "Dim.Id.MT"; for example,
		/// dimension "Color" with "R=Red" adds "Color.R.MT"="Red". defaultMini chooses
		/// DefaultMiniTable over BasedOn as the source.
		/// </summary>
		internal void GetMiniTable(MetaDimension dim, bool defaultMini)
		 {
			
		    if (dim.BasedOnType == BasedOnType.MiniTable)
			   foreach (Tuple<string,string> tup in TermDictionaryHelper.ParseMiniTable(defaultMini ? dim.DefaultMiniTable : dim.BasedOn))
				dictionary.Add($"{dim.Name}.{tup.Item1}.MT", tup.Item2);
		 }
		 
		/// <summary>
		/// Rebuilds dim.BasedOn from the ids in DefaultMiniTable, using the dictionary's term where
		/// it has one and the default text otherwise. Example: DefaultMiniTable "R=Red" and an
		/// entry "Color.R.MT"="Rot" give BasedOn "R=Rot".
		/// </summary>
		internal void SetMiniTable(MetaDimension dim, bool defaultMini)
		 {
			
		    if (dim.BasedOnType == BasedOnType.MiniTable)
			{
			   List<Tuple<string,string>> list = new List<Tuple<string, string>>();
			   foreach (Tuple<string,string> tup in TermDictionaryHelper.ParseMiniTable(dim.DefaultMiniTable))
			   {
					string key = $"{dim.Name}.{tup.Item1}.MT";
					if (!dictionary.TryGetValue(key, out string term))
						term = tup.Item2;
					list.Add(new Tuple<string, string>(tup.Item1, term));
			   }
			   dim.BasedOn = TermDictionaryHelper.UnparseMiniTable(list);
			}
		 }
		 
        /// <summary>
        /// SortedDictionary orders the entries by the default string comparer, and a new
        /// TermStringDictionary is then built from that ordered sequence.
        /// </summary>
        public void Sort()
        {
        		SortedDictionary<string, string> sorted = new SortedDictionary<string, string>(Dictionary);
        		Dictionary = new TermStringDictionary(sorted);
        }
        
        /// <summary>
        /// Copies the name (".MN") and description (".DE") terms of one dimension to a new prefix.
        /// Example: existingDim "Cust" and newDim "Copy" turn "Cust.Name.DE" into "Copy.Name.DE".
        /// Replace rewrites every occurrence of the prefix inside the key, not only the leading
        /// one. New entries are gathered in a separate dictionary, because adding while enumerating
        /// dictionary.Keys would invalidate the enumeration.
        /// </summary>
        public void AddTermsFromCopiedDimension(string existingDim, string newDim)
        {
        
        		string existingDimStart = existingDim + ".";
				string newDimStart = newDim + ".";
        		TermStringDictionary dict = new TermStringDictionary();
        		foreach (string key in dictionary.Keys)
        		{
        			if (key.StartsWith(existingDimStart))
        			{
        				if (key.EndsWith(".MN") || key.EndsWith(".DE"))
						{
							string term = dictionary[key];
							string newKey = key.Replace(existingDimStart, newDimStart);
							dict.Add(newKey, term);
						}
					}
				}
					foreach (string key in dict.Keys)
					   dictionary.Add(key, dict[key]);
        }
        
        
        /// <summary>
        /// Replaces the base entries with only those belonging to objects whose Customization is
        /// not Standard.
        /// </summary>
        public void KeepCustomTerms()
        {
        	this.dictionary = GetCustomTerms();
        }
        
        private TermStringDictionary GetCustomTerms()
        {
        		TermStringDictionary dict = new TermStringDictionary();
        		
                foreach (MetaModule module in Model.RootModules)
                	AddTermIfCustom(dict, module);

                foreach (MetaDimension dimension in Model.MetaDimensions)
                {
                    AddTermIfCustom(dict, dimension);
                    foreach (DimensionAttribute attr in dimension.DimensionAttributes)
                        AddTermIfCustom(dict, attr);
                    foreach (Link link in dimension.Links)
                        AddTermIfCustom(dict, link);
                
                }

                
                foreach (FunctionDefinition func in Model.FunctionDefinitions)
                    AddTermIfCustom(dict, func);
                
                // The loop variable shadows the field only inside this loop; AddTermIfCustom still
                // reads the field.
                foreach (TermDictionary dictionary in Model.TermDictionaries)
                    AddTermIfCustom(dict, dictionary);
                    
           return dict;
        }
        
        /// <summary>
        /// Standard objects are skipped, and a customized object whose TermRef has no entry adds
        /// nothing.
        /// </summary>
        private void AddTermIfCustom(TermStringDictionary dict, MetaBase mb)
        {
        	if (mb.Customization == Customization.Standard)
        		return;
        	string termRef = mb.TermRef;
        	if (dictionary.TryGetValue(termRef, out string value))
        		dict.Add(termRef, value);
        		
        }
        
		/// <summary>
		/// Upsert: an existing key is removed before the new value is added, so incoming values
		/// always win.
		/// </summary>
		internal void AddTerms(TermStringDictionary dict)
		{
		    foreach (string key in dict.Keys)
			    {
				    if (dictionary.ContainsKey(key))
				        dictionary.Remove(key);
				    dictionary.Add(key, dict[key]);
			    }
		}
		
        #endregion


      


    }
    
    
		
    [XmlRoot("TermDictionaryExtensions")]
    public class TermDictionaryExtensionCollection : MetaCollection<TermDictionaryExtension>
    {
        #region Opeations
        
                
        /// <summary>
        /// Uses TermDictionaryExtension.CompareTo for the order.
        /// </summary>
        public void Sort()
        {
            Sort((tdx1, tdx2) => tdx1.CompareTo(tdx2));
        }
        #endregion
    
    

	    
    
    }

    public class TermDictionaryExtensionList : MetaList<TermDictionaryExtension>
    {
    }

    
    
    [XmlRoot("TermDictionaryExtension")]
    public class TermDictionaryExtension : MetaBase
    {
        #region Constructors
        
        public TermDictionaryExtension()
        {
            Dictionary = new TermStringDictionary();
            PropertyChanges = null;
        }

        /// <summary>
        /// Leaves the owner unset; Clone assigns it again after calling this constructor.
        /// </summary>
        public TermDictionaryExtension(TermDictionaryExtension tdx) : base(tdx)
        {
            this.TermDictionary = null;
            Dictionary = new TermStringDictionary(tdx.Dictionary);
            PropertyChanges = null;
            
        }

        /// <summary>
        /// Registers the new extension in td's collection, creating the collection if it is null,
        /// so constructing one is enough to attach it. The name argument is stored in Name.
        /// </summary>
        public TermDictionaryExtension(TermDictionary td, string name, TermStringDictionary dict) 
        {
           
            this.TermDictionary = td;
            Model = td.Model;
            if (td.TermDictionaryExtensions == null)
                td.TermDictionaryExtensions = new TermDictionaryExtensionCollection();
            td.TermDictionaryExtensions.Add(this);
           
            Name = name;
            Dictionary = dict;
            PropertyChanges = null;
            
        }
        
        #endregion
        
        #region Properties
        
          [Browsable(false), XmlElement(ElementName="Dictionary")]
        public TermStringDictionary Dictionary { get; set; }

        
        
         [Browsable(false), XmlIgnore]
         public TermDictionary TermDictionary { get; set; }

		[Browsable(false), XmlIgnore]
        public override MetaBase Parent
        {
            get { return TermDictionary; }
        }
         
         /// <summary>
         /// Throws while the extension has no owning TermDictionary.
         /// </summary>
         [Browsable(false), XmlIgnore]
         public TermDictionaryExtensionCollection ParentCollection
         {
             get { return TermDictionary.TermDictionaryExtensions; }
         }
         
         
         /// <summary>
         /// Derived from the owner; the setter discards the value, so Model is null while the
         /// extension is detached.
         /// </summary>
         [XmlIgnore, Browsable(false)]
        public override MetaModel Model
        {
            get { return TermDictionary?.Model; }
            set {}
        }
         
         
         #endregion
         
         #region Operations

         /// <summary>
         /// Unlike TermDictionary.ContainsExtension, this checks only the extension's own
         /// customization state.
         /// </summary>
         public override bool ContainsExtension(string extensionTag)
		 {
			return customization == Customization.Customized &&  (string.IsNullOrEmpty(ExtensionName) || ExtensionName == extensionTag);
		 }

         public override void Remove(MetaBaseList removedObjects)
         {
             // Needs an owner, because ParentCollection goes through TermDictionary.
             ParentCollection.Remove(this);
             RemovePropertyChanges(removedObjects);
             RemoveTerm();
             
         }
         
         
            public void Remove(string key)
		    {
				   if (Dictionary.ContainsKey(key))
		           Dictionary.Remove(key);
		    }
		    
		/// <summary>
		/// Looks up the owning dictionary by name in the other model, then this extension by Name;
		/// null when either step fails.
		/// </summary>
		public override MetaBase FindMatchingMetaObject(MetaModel model)
        {
			return model.FindTermDictionary(TermDictionary.Name)?.TermDictionaryExtensions?.TryToGet(Name);
        }
         
        /// <summary>
        /// Deep-copies the entries but keeps the same owner, so the copy is not added to any
        /// collection.
        /// </summary>
        public TermDictionaryExtension Clone()
        {
             return new TermDictionaryExtension(this)
             {
                 Dictionary = Dictionary.Clone(),
                 TermDictionary = TermDictionary,
                 Model = Model

             };
        }
        
        /// <summary>
        /// Returns an empty string rather than null for a missing key, which export writes as an
        /// empty column.
        /// </summary>
        internal string GetValue(string key)
		{
		    string result; 
		    if (!Dictionary.TryGetValue(key, out result))
				return string.Empty;
			else
			    return result;
		}
		internal void SetValue(string key, string term, bool overwrite)
		{
		    if (!Dictionary.ContainsKey(key))
		        Dictionary.Add(key, term);
		    else if (overwrite)
		        Dictionary[key] = term;
		}
        
        
         #endregion
       

    
    }
    
    
    
    
    
    
    
    public static class TermDictionaryHelper
    {
    
    	/// <summary>
    	/// Gives one TermInfo per supplied object, plus one for each entry in the DefaultMiniTable
    	/// of every mini-table dimension, keyed by GetMiniTableTermRef and flagged by whether the
    	/// dimension is customized. The combined list is sorted case-insensitively by LongName.
    	/// </summary>
    	public static TermInfo[] GetTermInfos(MetaModel calsarix, IList<MetaBase> list)
		{
		    List<TermInfo> termInfos = new List<TermInfo>();
			foreach (MetaBase obj in list)
			{
				TermInfo info = new TermInfo(obj);
				termInfos.Add(info);
			}
			calsarix.MetaDimensions.ForEach(dim =>
			{
				if (dim.BasedOnType == BasedOnType.MiniTable)
				{
					foreach (Tuple<string, string> tuple in ParseMiniTable(dim.DefaultMiniTable))
					{
						TermInfo info = new TermInfo(tuple.Item1,
													 dim.Name + "." + tuple.Item1,
													 tuple.Item2, DisplayType.MiniTable,
													 GetMiniTableTermRef(dim.Name, tuple.Item1),
													 dim.Customization == Customization.Customized);
						termInfos.Add(info);
					}
				}
			});
			
				// sort it
			  termInfos.Sort((tinfo1, tinfo2) => string.Compare(tinfo1.LongName, tinfo2.LongName, true));
            
			  return termInfos.ToArray();
		}
		
		/// <summary>
		/// Splits on commas and then at the first '=' of each piece, trimming both sides. Pieces
		/// without '=' are skipped, and null or empty input yields nothing. Example: "A = x, B=y=z,
		/// C" yields (A,x) and (B,y=z). The iterator is lazy, so the parsing runs during
		/// enumeration.
		/// </summary>
		public static IEnumerable<Tuple<string,string>> ParseMiniTable(string basedOn)
		{
			if (!string.IsNullOrEmpty(basedOn))
			{
				char[] seps = new char[]{','};
				string[] pairs = basedOn.Split(seps);
				foreach(string pair in pairs)
				{
					int p = pair.IndexOf('=');
					if (p >= 0)
					{
						yield return Tuple.Create(pair.Substring(0, p).Trim(), pair.Substring(p+1).Trim());
					}
					
				}
			}
			
		  
		}
		
		/// <summary>
		/// The inverse of ParseMiniTable, with no trimming or escaping, so text containing ',' or
		/// '=' in an id will not parse back the same way.
		/// </summary>
		public static string UnparseMiniTable(IEnumerable<Tuple<string,string>> list)
		{
			IEnumerable<string> members = list.Select(t => t.Item1 + "=" + t.Item2);
			return string.Join(",", members);
		}
		public static IEnumerable<string> GetMiniTableTermRefs(MetaDimension dim)
		{
			return ParseMiniTable(dim.DefaultMiniTable).Select(t => GetMiniTableTermRef(dim.Name, t.Item1));
		}
		
	    /// <summary>
	    /// Builds the mini-table key format "Dim.Id.MT" used throughout this file.
	    /// </summary>
	    public static string GetMiniTableTermRef(string dimName, string id)
		{
		    return $"{dimName}.{id}.MT";
		    
		}
		
		
		/// <summary>
		/// Collects the base keys of every listed dictionary, without extension keys, and returns
		/// each one once in SortedDictionary order; the values are unused placeholders.
		/// </summary>
		public static IEnumerable<string> GetSortedKeys(TermDictionaryList tdList)
		{
			// build global list of keys in use
			SortedDictionary<string, string> dictAll = new SortedDictionary<string, string>();
			foreach (TermDictionary termDict in tdList)
				foreach (string key in termDict.Dictionary.Keys)
						if (!dictAll.ContainsKey(key))
							dictAll.Add(key, string.Empty);
							
        return dictAll.Keys;
        }
        
        /// <summary>
        /// Copies terms from model1 into model2 for the keys that model2 reports, pairing
        /// dictionaries by name and skipping model2 dictionaries with no counterpart. Existing
        /// entries are kept unless overwrite is set. The count adds up every write across all
        /// dictionaries; for example, three terms copied into each of two dictionaries returns 6.
        /// </summary>
        public static int ImportMissingTerms(MetaModel model1, MetaModel model2, bool onlyCustomized, bool overwrite)
        {
          int count = 0;
          IEnumerable<string> keys = model2.GetAllTermRefs(onlyCustomized);
                    
          // copy terms from the matching dictionaries of model1 into those of model2
          foreach (TermDictionary td2 in model2.TermDictionaries)
          {
             TermDictionary td1 = model1.FindTermDictionary(td2.Name);
             if (td1 != null)
             {
               foreach (string key in keys)
                 if (overwrite || !td2.Dictionary.ContainsKey(key))
                   if (td1.Dictionary.TryGetValue(key, out string value))
                   {
                     td2.Dictionary[key] = value;
                     count++;
                   }
             }
          }
          return count;
          
         }
        
       public static int ImportMissingTerms(MetaModel model1, MetaModel model2, bool onlyCustomized)
        {
          return ImportMissingTerms(model1, model2, onlyCustomized, false);
        }
        
         
	        /// <summary>
	        /// tdList is cleared and refilled in place. The header must have at least the five
	        /// fixed columns, and one list entry is added for each column from index 5 on, so list
	        /// position and column position stay aligned even when a name does not resolve. With
	        /// importDefaultDisplayName, a snapshot of the model's display names is put first and
	        /// the readers start at column 4. Example: header "...\tDefaultDisplayName\tEN\tDE"
	        /// gives [disp, EN, DE] reading columns 4, 5 and 6, or [EN, DE] reading columns 5 and 6
	        /// without it. An empty file leaves tdList empty.
	        /// </summary>
	        public static void ImportDictionaryFromFile(MetaModel model, string fileName, bool importDefaultDisplayName, bool overwrite, ref TermDictionaryList tdList)
	        {
    
		    TermDictionary dispTD = new TermDictionary();
            tdList.Clear();
            using (StreamReader reader = new StreamReader(fileName))
			{
				if (reader.EndOfStream) // empty file
					return;
				string[] fields = reader.ReadLine().Split('\t');
				int baseLength = fields.GetLength(0);
				if (baseLength < 5)
					throw new MetaModelException("Error reading dictionary from file");
				
				// importing default display name?
				if (importDefaultDisplayName)
				{
				    dispTD = SaveDisplayNamesToDictionary(model);
					tdList.Add(dispTD);
				}
				// add list of term dictionaries
				for (int i = 5; i < baseLength; i++)
				{
				     TermDictionary td = model.TermDictionaries.TryToGet(fields[i]);
					 tdList.Add(td);
				}
				
				// read in terms
				while (!reader.EndOfStream)
				{
					fields = reader.ReadLine().Split('\t');
					// An empty first column skips the row.
					if (string.IsNullOrEmpty(fields[0])) // blank lines are ok
						continue;
					if (fields.GetLength(0) < 2 + tdList.Count)
						throw new MetaModelException("Error reading dictionary from file");
					// "*" marks a base-dictionary row; any other first column names the extension
					// the row belongs to.
					if (string.IsNullOrEmpty(fields[0]) || fields[0] == "*")
						ReadTermDictionaryLine(fields, tdList, importDefaultDisplayName, overwrite);
					else
						ReadDictionaryExtensionLine(fields, tdList, importDefaultDisplayName, overwrite);
				    
				}
			}  
            
         
          }
          
         
        /// <summary>
        /// Writes one row for each free object of each company model, using the company name as the
        /// extension column and an empty BasedOn column. The term ref is split at its last dot into
        /// name and type, so "Sales.Region.DE" becomes "Sales.Region" and "DE"; each term ref is
        /// expected to contain a dot. Each dictionary column holds the value from the extension
        /// named after the company, or is blank when that extension is missing.
        /// </summary>
        public static void ExportDictionaryExtensionsToFile(StreamWriter writer, TermDictionaryList dictList, IList<MetaModel> companyModels, string fileName)
        {
            if (companyModels == null || companyModels.Count == 0)
                return;
            foreach (MetaModel model in companyModels)
            {
                model.GetFreeTermRefs();
                foreach (MetaBase mb in model.GetFreeMetaObjects())
                {
                    string termRef = mb.TermRef;
                    string dispName = mb.DefaultDisplayName;
                    
                    StringBuilder s = new StringBuilder();
                    int p = termRef.LastIndexOf('.');
                    s.AppendFormat("{0}\t{1}\t{2}\t\t{3}", model.CompanyName, termRef.Substring(0, p), termRef.Substring(p + 1), dispName);
                    foreach (TermDictionary dict in dictList)
                    {
                        TermDictionaryExtension ext = dict.FindExtension(model.CompanyName);
                        if (ext != null)
                        {
                            s.AppendFormat("\t{0}", ext.GetValue(termRef));
                        }
                        else
                        {
                            s.Append("\t");
                        }
                    }
                    writer.WriteLine(s.ToString());
                }

            }
        }
         
         
        

        /// <summary>
        /// Keys come either from every term ref of the model or from the union of the dictionaries'
        /// base keys. Each row is marked "*" as a base row. The BasedOn column is filled for ".MN"
        /// keys with the dimension's BasedOn, except SQL and mini-table ones, and for ".DE" keys
        /// with the attribute formula, except SQL ones.
        /// </summary>
        public static void ExportDictionaryToFile(StreamWriter writer, TermDictionaryList dictList, MetaModel model, string fileName, bool allObjects)
        {
            if (allObjects)
                model.GetAllTermRefs(false);
            IEnumerable<string> keys = allObjects ? model.GetAllTermRefs(false) : GetSortedKeys(dictList);
                
                // get default display name list
            TermDictionary dispTD = SaveDisplayNamesToDictionary(model);
					
            // write out the terms
			foreach (string key in keys)
			{
				StringBuilder s = new StringBuilder();
				int tpos = key.LastIndexOf('.');
				string tableName = key.Substring(0, tpos);
				string dimRef = key.Substring(tpos + 1);
				string dimLongName = string.Empty;
				switch (dimRef)
				{
					case "MN":
						MetaDimension dim = model.FindDimension(tableName);
						dimLongName = dim != null && dim.BasedOnType != BasedOnType.SqlFromClause && dim.BasedOnType != BasedOnType.SqlQuery && dim.BasedOnType != BasedOnType.MiniTable ? dim.BasedOn : string.Empty;
						break;
					case "DE":
						DimensionAttribute attr = model.FindAttribute(tableName);
						dimLongName = attr != null && attr.FormulaType != FormulaType.SqlSubquery && attr.FormulaType != FormulaType.SqlExpression ? attr.Formula : string.Empty;
						break;
					default:
						break;
				}
				// The {3} placeholder comes before {2} so that the BasedOn text lands in column 3
				// and the display name in column 4, matching WriteHeaderLine.
				s.AppendFormat("*\t{0}\t{1}\t{3}\t{2}", tableName, dimRef,  dispTD.GetValue(key), dimLongName);
				foreach (TermDictionary termDict in dictList)
					s.AppendFormat("\t{0}", termDict.GetValue(key));
				writer.WriteLine(s.ToString());
			}

            
        }
        
           public static void WriteHeaderLine(StreamWriter writer, TermDictionaryList list)
		   {
		    StringBuilder a = new StringBuilder();
			// These five fixed columns are why import requires at least five header fields and
			// reads dictionary names from index 5.
			a.Append("Extension\tName\tType\tBasedOn/Formula\tDefaultDisplayName");
			
			// add table headers from TermDictionary objects
			foreach (TermDictionary termDict in list)
				a.AppendFormat("\t{0}", termDict.Name);
			writer.WriteLine(a.ToString());
		    
		   }
            
          
         /// <summary>
         /// Rebuilds the key from the name and type columns. Each list entry consumes the next
         /// column, and null entries still advance the position. Empty cells never change a
         /// dictionary, and existing terms are replaced only with overwrite.
         /// </summary>
         public static void ReadTermDictionaryLine(string[] fields, TermDictionaryList tdList, bool importDefaultDisplayName, bool overwrite)
		    {
				int fieldPos = importDefaultDisplayName ? 4 : 5;
				string key = string.Format("{0}.{1}", fields[1], fields[2]);
				// update each dictionary with term from field
				foreach (TermDictionary td in tdList)
				{
					if (td != null)
					{
						string term = fields[fieldPos];
						if (!string.IsNullOrEmpty(term))
							td.SetValue(key, term, overwrite);
					}
					
					fieldPos++;
				}
			}
			
				   
         /// <summary>
         /// A row whose dictionary columns are all empty is ignored. Otherwise each non-null
         /// dictionary gets the extension named in column 0, created and attached on demand. A
         /// newly created extension that received no term is detached again, and the collection
         /// goes back to null when empty, so blank cells leave no empty layers behind. With
         /// importDefaultDisplayName the display-name snapshot is first in the list and can gain an
         /// extension as well.
         /// </summary>
         public static void ReadDictionaryExtensionLine(string[] fields, TermDictionaryList tdList, bool importDefaultDisplayName, bool overwrite)
					{
						int fieldPos = importDefaultDisplayName ? 4 : 5;
                        string extensionName = fields[0];
				        string key = string.Format("{0}.{1}", fields[1], fields[2]);
					    bool hasValue = false;
					    for (int i = fieldPos; i < fields.GetLength(0); i++)
					    {
					        if (!string.IsNullOrEmpty(fields[i]))
					        {
					            hasValue = true;
					            break;
					        }
					    }
					    if (!hasValue)
					        return;
						
						foreach (TermDictionary td in tdList)
						{
						    if (td == null)
						    {
						        fieldPos++;
						        continue;
						    }
						    bool added = true;
						    TermDictionaryExtension cTD = td.FindExtension(extensionName);
							if (cTD == null)
							{
							    cTD = new TermDictionaryExtension(td, extensionName, new TermStringDictionary());
							    added = false;
							 }
							string term = fields[fieldPos];
							if (!string.IsNullOrEmpty(term))
							    cTD.SetValue(key, term, overwrite);
							 // detach from td list if unused
							 if (!added && cTD.Dictionary.Count == 0)
							 {
							    td.TermDictionaryExtensions.Remove(cTD);
							    if (td.TermDictionaryExtensions.Count == 0)
							        td.TermDictionaryExtensions = null;
							 }
								
							 fieldPos++;
						}
					}


		/// <summary>
		/// Snapshots every object's non-empty DefaultDisplayName under its TermRef into a detached
		/// dictionary named "DefaultDisplayName". ToDictionary throws if two objects share a
		/// TermRef.
		/// </summary>
		public static TermDictionary SaveDisplayNamesToDictionary(MetaModel model)
		{
			return new TermDictionary
			{
				Name = "DefaultDisplayName",
				Dictionary = new TermStringDictionary(model.GetAllMetaObjects(false).Where(obj => !string.IsNullOrEmpty(obj.DefaultDisplayName)).ToDictionary(v=>v.TermRef, v=>v.DefaultDisplayName))
			};
		}

		
		
    }
    
    public class TermsCollection : StringDictionary
	{
	 public TermsCollection() : base("I", "k")
	    {
		}
		public TermsCollection(IDictionary<string, string> dict) : base(dict, "I", "k")
	    {
		}
		
		/// <summary>
		/// A new entry is added only if it does not already exist in the collection.
		/// </summary>
		public bool TryToAdd(string key, string value)
		{
		    // Returns true only when the entry was added; an existing value is never changed.
		    bool b = !ContainsKey(key);
			if (b)
			    Add(key, value);
			return b;
		}
		
		/// <summary>
		/// Shows only the entry count, not the contents.
		/// </summary>
		public override string ToString()
        {
            return $"{Count} entries";
        }
	}
	
}
