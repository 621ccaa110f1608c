/*
 * Keeps the model's dimensions in a keyed collection that also registers each dimension under its
 * generic name, and in a plain list that may hold the same dimension more than once.
 * DynamicModelHelper checks a dynamic model against a live database. It parses every
 * RequiredObjects string into table/column paths and value tuples, looks them up in the schema and
 * in the model's required-objects query, and flags missing objects on the owning dimension,
 * attribute or module. It then marks dimensions and modules that are left with nothing usable, and
 * validates links. Other helpers copy dimensions for non-default links, add hidden period
 * attributes, rewrite formula characters and read a system version; query failures go into the
 * shared static ExceptionList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WelraTro.Toolkit;
using Convert = System.Convert;

namespace WelraTro.Framework.Meta
{
    /// <summary>
    /// Represents a list of MetaDimension objects.
    /// </summary>
    public class MetaDimensionCollection : MetaCollection<MetaDimension>
    {
        /// <summary>
        /// Adds a MetaDimension object.
        /// </summary>
        /// <param name="dim">The MetaDimension object to add.</param>
        public void Add(MetaDimension dim)
        {
            // A dimension whose generic name is set and differs from its own name gets an extra
            // NameDictionary entry under that generic name, so it can be found by either name. A
            // generic name equal to Name adds no second key.
            if (!string.IsNullOrEmpty(dim.GenericName) && dim.GenericName != dim.Name)
            {
                NameDictionary.Add(dim.GenericName, dim);
            }
            base.Add(dim);
        }

        /// <summary>
        /// add MetaDimension object with genereicName to Dictionary
        /// </summary>
        /// <param name="dim"></param>
        public void TryToAdd(MetaDimension dim)
        {
            // Returns without adding anything when the name, or a distinct generic name, is
            // already a key. Duplicates are skipped quietly instead of reaching the Add calls
            // below.
            if (NameDictionary.ContainsKey(dim.Name) || (!string.IsNullOrEmpty(dim.GenericName) && dim.GenericName != dim.Name && NameDictionary.ContainsKey(dim.GenericName)))
            {
                return;
            }
            if (!string.IsNullOrEmpty(dim.GenericName) && dim.GenericName != dim.Name)
            {
                NameDictionary.Add(dim.GenericName, dim);
            }
            base.Add(dim);
        }

        /// <summary>
        /// Adds a MetaDimension object, and overwrites an existing one with the same name
		/// </summary>
        /// <param name="dim">The MetaDimension object to add.</param>
		/// <param name="overwrite">true if overwrite an existing MetaDimension object; false otherwise</param>
        public void AddOrOverwrite(MetaDimension dim, bool overwrite)
        {
            // The alias is added only if no other dimension already holds that generic name, so an
            // existing alias is kept and the overwrite decision is left to the base call.
            if (!string.IsNullOrEmpty(dim.GenericName) && dim.GenericName != dim.Name && !NameDictionary.ContainsKey(dim.GenericName))
            {
                NameDictionary.Add(dim.GenericName, dim);
            }
            base.AddOrOverwrite(dim, overwrite);
        }

        /// <summary>
        /// Removes a MetaDimension object.
        /// </summary>
        /// <param name="dim">The MetaDimension object to remove.</param>
        public void Remove(MetaDimension dim)
        {
            // Drops the generic-name alias before the base removal, using the same test Add uses
            // to decide whether an alias was registered.
            if (!string.IsNullOrEmpty(dim.GenericName) && dim.GenericName != dim.Name && NameDictionary.ContainsKey(dim.GenericName))
            {
                NameDictionary.Remove(dim.GenericName);
            }
            base.Remove(dim);
        }

        /// <summary>
        /// Removes a MetaDimension object at the specified index.
        /// </summary>
        /// <param name="i">The one-based index of the MetaDimension to remove.</param>
        /// <remarks>this method takes precedence over IList.RemoveAt(int)</remarks>
        public void RemoveAt(int i)
        {
            // The dimension is read before base.RemoveAt, because after the removal index i no
            // longer points at it.
            MetaDimension dim = this[i];
            if (!string.IsNullOrEmpty(dim.GenericName) && dim.GenericName != dim.Name && NameDictionary.ContainsKey(dim.GenericName))
            {
                NameDictionary.Remove(dim.GenericName);
            }
            base.RemoveAt(i);
        }

        /// <summary>
        /// Removes a MetaDimension object.
        /// </summary>
        /// <param name="key">The name of the MetaDimension to remove.</param>
        /// <remarks>This method takes precedence over IDictionary.Remove</remarks>
        public void Remove(string key)
        {
            // TryToGet can return null for an unknown key. Then no alias is touched, but
            // base.Remove(key) still runs.
            MetaDimension dim = TryToGet(key);
            if (dim != null && !string.IsNullOrEmpty(dim.GenericName) && dim.GenericName != dim.Name && NameDictionary.ContainsKey(dim.GenericName))
            {
                NameDictionary.Remove(dim.GenericName);
            }
            base.Remove(key);
        }

        /// <summary>
        /// Sorts the elements of the collection.
        /// </summary>
        public void Sort()
        {
            // Order comes entirely from MetaDimension.CompareTo.
            Sort((dim1, dim2) => dim1.CompareTo(dim2));
        }

        /// <summary>
        /// Moves a dimension's alias to newName. The old key is dropped only when it was a real
        /// alias, one that differs from Name. If newName is already a key, it is reassigned to this
        /// dimension, so the earlier holder loses that alias.
        /// </summary>
        internal void ChangeGenericName(MetaDimension dim, String newName)
        {
            if (dim.GenericName != dim.Name && NameDictionary.ContainsKey(dim.GenericName))
            {
                NameDictionary.Remove(dim.GenericName);
            }
            if (NameDictionary.ContainsKey(newName))
                NameDictionary[newName] = dim;
            else
                NameDictionary.Add(newName, dim);
        }
    }

    /// <summary>
    /// Represents a list of dimensions.
    /// </summary>
    /// <remarks>
    /// unlike MetaDimensionCollection, MetaDimensionList can have duplicate dimensions.
    /// </remarks>
    public class MetaDimensionList : MetaList<MetaDimension>
    {
        /// <summary>
        /// Initializes a new instance of the MetaDimensionList class.
        /// </summary>
        public MetaDimensionList() { }

        /// <summary>
        /// Initializes a new instance of the MetaDimensionList class.
        /// </summary>
        /// <param name="dimensions">The initial dimensions to add to the list.</param>
        public MetaDimensionList(IEnumerable<MetaDimension> dimensions)
        {
            // Adds the given dimensions in enumeration order. Repeated dimensions are kept, as the
            // class allows duplicates.
            this.AddRange(dimensions);
        }

        /// <summary>
        /// Initializes a new instance of the MetaDimensionList class.
        /// </summary>
        /// <param name="calsarix">The meta model of the meta dimension.</param>
        /// <param name="names">The dimensions names, separated by commas.</param>
        public MetaDimensionList(MetaModel calsarix, string names)
            : this(calsarix, names.Split(new char[] { ',' })) { }
		
        /// <summary>
        /// Initializes a new instance of the MetaDimensionList class.
        /// </summary>
		/// <param name="calsarix">The meta model of the meta dimension.</param>
		/// <param name="names">The dimensions names.</param>
        public MetaDimensionList(MetaModel calsarix, string[] names)
        {
            // Each name is looked up in the model's dimension collection. Names with no match are
            // dropped without error, so the list can be shorter than the input. Names are not
            // trimmed, so "A, B" looks up "A" and " B".
            AddRange(names.Select(name => calsarix.MetaDimensions.TryToGet(name)).Where(dim => dim != null));
        }

        /// <summary>
        /// Creates a new MetaDimensionList object that is a copy of this instance.
        /// </summary>
        /// <returns>A copy of this instance.</returns>
        internal MetaDimensionList Clone()
        {
            // A shallow copy: the new list holds the same MetaDimension objects, so changing a
            // dimension through either list affects both. Only adding or removing entries is
            // independent.
            MetaDimensionList calsarix = new MetaDimensionList();
            calsarix.AddRange(this);
            return calsarix;
        }

        /// <summary>
        /// Returns the name of the current instance.
        /// </summary>
        /// <returns>The name of the dimension list.</returns>
        public override string ToString()
        {
            // Produces the comma-separated form that the MetaDimensionList(MetaModel, string)
            // constructor reads back. An empty list gives an empty string.
            return string.Join(",", this.Select(dim => dim.Name));
        }

        /// <summary>
        /// Sorts the elements of the collection.
        /// </summary>
        public void Sort()
        {
            Sort((dim1, dim2) => dim1.CompareTo(dim2));
        }

        /// <summary>
        /// Finds the dimensions of the specified type.
        /// </summary>
        /// <param name="type">DimensionType.</param>
        public IEnumerable<MetaDimension> FindByType(DimensionType type)
        {
            // The filter is deferred, so it runs when the result is enumerated and sees any
            // changes made to the list before then.
            return this.Where(dim => dim.DimensionType == type);
        }
    }
	
    /// <summary>
    /// Provides helper methods for applying a dynamic model to a database.
    /// </summary>
    /// <remarks>
    /// This class only applies to dynamic models. It does not apply to static models and templates.
    /// </remarks>
    public static class DynamicModelHelper
    {
        /// <summary>
        /// Public, static and not readonly, so it can be reassigned. GenerateHiddenPeriodAttributes
        /// uses it both to detect and to name the hidden attribute.
        /// </summary>
        public static string HIDDEN_PERIOD_ATTRIBUTE_NAME = "__PERIOD_ID__";
        /// <summary>
        /// Checks a dynamic model against a database.
        /// </summary>
        /// <param name="model">The model to check.</param>
        /// <param name="conn">The database to check against.</param>
        public static void CheckModelAgainstDatabase(MetaModel model, WelraTro.DataAccess.IDatabase conn, IStringReplacer replacer, ILinkChecker checker, Func<string, bool> hasLicense = null)
        {
            // Models that opt out are returned unchanged, without even resetting their validity.
            if (!model.CheckAgainstDataBase) return;

            PerfMon pm = PerfMon.StartNew();
            // Validity is reset first, so errors from an earlier check do not carry into this one.
            // The later steps only add errors.
            model.SetValid();
            pm.CheckPoint("SetValid");

            List<MetaBaseSchemaTableColumn> listTableColumn = new List<MetaBaseSchemaTableColumn>();
            List<MetaBaseTuple> listTuple = new List<MetaBaseTuple>();

            // The steps run in this order because each one reads the results of the one before.
            // ValidateRequiredObjects sets missing table, column and tuple errors.
            // MarkEmptyObjects decides emptiness from those attribute errors. ValidateLinks checks
            // link endpoints against the validity the earlier steps left.
            BuildRequiredObjectsList(model, replacer, listTableColumn, listTuple);
            pm.CheckPoint("BuildRequiredObjectsList");
            ValidateRequiredObjects(model, listTableColumn, listTuple, conn);
            pm.CheckPoint("ValidateRequiredObjects");
            MarkEmptyObjects(model, hasLicense);
            pm.CheckPoint("MarkEmptyObjects");
            ValidateLinks(checker, model);
            pm.CheckPoint("ValidateLinks");
            pm.LogInfo();
        }

        /// <summary>
        /// If there are multi-links to a target dimension (e.g., Customer -> Region and Salesperson -> Region), 
        /// need to replace the extra links with extra dimensions (e.g., Salesperson -> Region1, Region).
        /// </summary>
        /// <param name="model">The MetaModel (MetaDefinition.Model) the links to modify.</param>
        /// <param name="linkChecker">Used to call CheckLink() after generating an extra dimension.</param>
        public static void GenerateExtraDimensionsForNonDefaultLinks(MetaModel model, ILinkChecker linkChecker)
        {
            // Only non-default links get a separate copy of their target dimension. Default links
            // keep pointing at the shared one.
            foreach (MetaDimension dim in model.MetaDimensions)
            {
                foreach (Link lnk in dim.Links)
                    if (lnk.IsDefaultLink == false)
                        GenerateExtraDimension(lnk, linkChecker);
            }
        }
        /// <summary>
        /// Copies the link's target dimension, keeping its name, into the model's collection. It
        /// then points the link's formula at the copy by swapping the SQL prefix. The same is done,
        /// recursively, for every link of the original target, so the whole chain below it is
        /// copied too.
        /// </summary>
        public static void GenerateExtraDimension(Link link, ILinkChecker linkChecker)
        {
            MetaDimension dimNew = MakeCopy(link.ToDimension, null, link.Model, link.Model.MetaDimensions);

            link.Formula = link.Formula.Replace(link.ToDimension.SqlPrefix, dimNew.SqlPrefix);
            linkChecker.CheckLink(link);
            foreach (Link childLink in link.ToDimension.Links)
                GenerateExtraDimension(childLink, linkChecker);

            // Cleared only after the recursion, because the loop above still reads
            // link.ToDimension.Links.
            link.ToDimension = null;
        }

        /// <summary>
        /// Creates a copy of a specified dimension object and its attributes.
        /// </summary>
        /// <param name="dim">The metadimension to copy.</param>
        /// <param name="newName">The name of the new (copied) dimension.</param>
        /// <param name="model">The metamodel of the original dimension.</param>
        /// <param name="dimColl">The meta dimension collection to store the new dimension.</param>
        public static MetaDimension MakeCopy(MetaDimension dim, string newName, MetaModel model, MetaDimensionCollection dimColl)
        {
            // The copy is deep: the dimension is written to XML and read back, so attributes and
            // links become new objects rather than shared references.
            MetaDimension dimNew = null;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                XmlUtils.Serialize(dim, ms);
                ms.Position = 0;
                dimNew = XmlUtils.Deserialize<MetaDimension>(ms);
                // If deserialization yields null, nothing is added to dimColl and null is
                // returned.
                if (dimNew != null)
                {
                    // if newName is not null/empty, then we will set the name of the new (copied) dimension 
                    //    to the specified name, otherwise, no name setting.
                    if (!String.IsNullOrEmpty(newName))
                    {
                        dimNew.Name = newName;
                    }
                    // Added to the collection before Fixup, so Fixup can resolve the new dimension
                    // through dimColl.
                    dimColl.Add(dimNew);
                    // Every occurrence of the original SqlName in link and link-template formulas
                    // is replaced by the copy's SqlName, so the copied links refer to the copy.
                    foreach (Link lnk in dimNew.Links)
                        lnk.Formula = lnk.Formula.Replace(dim.SqlName, dimNew.SqlName);
                    foreach (Link lnk in dimNew.LinkTemplates)
                        lnk.Formula = lnk.Formula.Replace(dim.SqlName, dimNew.SqlName);

                    dimNew.Fixup(model, dimColl);
                    //add new dimension's Terms to the original dimension's  termDictionary.
                    foreach (TermDictionary dict in model.TermDictionaries)
                        dict.AddTermsFromCopiedDimension(dim.Name, newName);
                    // The model is sorted again because a new dimension has been added.
                    MetaSort.Sort(model, true);
                }
            }
            return dimNew;
        }
		
        #region Pre-validation of required objects

        /// <summary>
        /// Collects what must exist in the database. Table/column entries come from qualifying
        /// dimensions and all their attributes. Modules add only value tuples; any table/column
        /// paths in a module's RequiredObjects are parsed and then ignored.
        /// </summary>
        private static void BuildRequiredObjectsList(MetaModel model, IStringReplacer replacer, List<MetaBaseSchemaTableColumn> listTableColumn, List<MetaBaseTuple> listTuple)
        {
            foreach (MetaDimension dim in model.MetaDimensions)
            {
                // MiniTable dimensions are collected even when CheckAgainstDataBase is off.
                if (dim.CheckAgainstDataBase || dim.BasedOnType == BasedOnType.MiniTable)
                {
                    AddToRequiredObjectsList(dim, replacer, listTableColumn, listTuple);
                    foreach (DimensionAttribute attr in dim.DimensionAttributes)
                    {
                        AddToRequiredObjectsList(attr, replacer, listTableColumn, listTuple);
                    }
                }
            }

            foreach (MetaModule mod in model.AllModules)
            {
                if (!string.IsNullOrEmpty(mod.RequiredObjects))
                {
                    AddToRequiredObjectsList(mod, listTuple);
                }
            }

            // Sorting puts entries for the same database, schema and table next to each other, and
            // lists dimension entries before attribute entries for the same column.
            SortRequiredObjectsList(listTableColumn);
        }

        private static void AddToRequiredObjectsList(MetaModule mod, List<MetaBaseTuple> listTuples)
        {
            if (!string.IsNullOrEmpty(mod.RequiredObjects))
            {
                // Only the tuples are kept; lstTableColumn is filled by the parser and then
                // discarded.
                List<string[]> lstTableColumn = new List<string[]>();
                List<string[]> lstTuple = new List<string[]>();

                ParseRequiredObjects(mod.RequiredObjects, lstTableColumn, lstTuple);

                listTuples.AddRange(lstTuple.Select(i => new MetaBaseTuple(mod, i)));
            }
        }

        private static void AddToRequiredObjectsList(MetaDimension dim, IStringReplacer replacer, IList<MetaBaseSchemaTableColumn> list, IList<MetaBaseTuple> listTuples)
        {
            string strRequiredObjects = dim.RequiredObjects;
            string db = string.Empty, sc = string.Empty, tbl = string.Empty;

            // ParseBasedOn fills the default database, schema and table from the dimension. Any
            // part a RequiredObjects path leaves out is taken from these.
            MetaDimension.ParseBasedOn(dim, replacer, ref db, ref sc, ref tbl);

            // An entry with an empty column asks only that the table exist.
            // ValidateRequiredObjects skips the column test when Column is empty.
            if (dim.BasedOnType == BasedOnType.SqlTable)
                list.Add(new MetaBaseSchemaTableColumn(dim, db, sc, tbl, string.Empty));

            if (!string.IsNullOrEmpty(strRequiredObjects))
            {
                List<string[]> lstTableColumn = new List<string[]>();
                List<string[]> lstTuple = new List<string[]>();

                ParseRequiredObjects(dim.RequiredObjects, lstTableColumn, lstTuple);

                foreach (string[] arr in lstTableColumn)
                {
                    // The number of dot-separated parts says which defaults to keep. For example,
                    // "dbo.Orders.OrdNum" has 3 parts, so schema dbo, table Orders and column
                    // OrdNum are used with the default database. Paths with more than four parts
                    // are ignored.
                    switch (arr.GetLength(0))
                    {
                        case 1: //column
                            list.Add(new MetaBaseSchemaTableColumn(dim, db, sc, tbl, arr[0]));
                            break;
                        case 2: //table.column
                            list.Add(new MetaBaseSchemaTableColumn(dim, db, sc, arr[0], arr[1]));
                            break;
                        case 3: //schema.table.column
                            list.Add(new MetaBaseSchemaTableColumn(dim, db, arr[0], arr[1], arr[2]));
                            break;
                        case 4: //db.schema.table.column
                            list.Add(new MetaBaseSchemaTableColumn(dim, arr[0], arr[1], arr[2], arr[3]));
                            break;
                    }
                }

                foreach (string[] arrReqObjs in lstTuple)
                {
                    listTuples.Add(new MetaBaseTuple(dim, arrReqObjs));
                }
            }
        }

        private static void AddToRequiredObjectsList(DimensionAttribute attr, IStringReplacer replacer, List<MetaBaseSchemaTableColumn> list, List<MetaBaseTuple> listTuples)
        {
            string strRequiredObjects = attr.RequiredObjects;
            string db = string.Empty, sc = string.Empty, tbl = string.Empty;

            // Defaults come from the attribute's own dimension, so a bare column name is checked
            // in that dimension's table.
            MetaDimension.ParseBasedOn(attr.MetaDimension, replacer, ref db, ref sc, ref tbl);

            // A plain SQL column on a table-based dimension is checked by taking its formula as
            // the column name. Other formula types are not checked.
            if (attr.FormulaType == FormulaType.SqlColumn &&
                        attr.MetaDimension.BasedOnType == BasedOnType.SqlTable)
            {
                //subquery/functioncall/chart, no need to check
                //(for now, data object sets not supported)
                list.Add(new MetaBaseSchemaTableColumn(attr, db, sc, tbl, attr.Formula));
            }
            if (!string.IsNullOrEmpty(strRequiredObjects))
            {
                List<string[]> lstTableColumn = new List<string[]>();
                List<string[]> lstTuple = new List<string[]>();
                ParseRequiredObjects(attr.RequiredObjects, lstTableColumn, lstTuple);

                foreach (string[] arr in lstTableColumn)
                {
                    // Same part-count mapping as for dimensions, but entries are attributed to the
                    // attribute. Only the two-part case trims the column name.
                    switch (arr.GetLength(0))
                    {
                        case 1: //column
                            list.Add(new MetaBaseSchemaTableColumn(attr, db, sc, tbl, arr[0]));
                            break;
                        case 2: //table.column
                            list.Add(new MetaBaseSchemaTableColumn(attr, db, sc, arr[0], arr[1].Trim()));
                            break;
                        case 3: //schema.table.column
                            list.Add(new MetaBaseSchemaTableColumn(attr, db, arr[0], arr[1], arr[2]));
                            break;
                        case 4: //db.schema.table.column
                            list.Add(new MetaBaseSchemaTableColumn(attr, arr[0], arr[1], arr[2], arr[3]));
                            break;
                    }
                }

                foreach (string[] arrReqObjs in lstTuple)
                {
                    listTuples.Add(new MetaBaseTuple(attr, arrReqObjs));
                }
            }
        }

        private static void SortRequiredObjectsList(List<MetaBaseSchemaTableColumn> list)
        {
            // Order: database, schema, table, column, then object kind, then name. Two objects of
            // the same type are ordered by Name. A MetaDimension comes before a
            // DimensionAttribute. Any other pair of types falls back to comparing names.
            list.Sort((stc1, stc2) =>
            {
                int rtn = stc1.Database.CompareTo(stc2.Database);
                if (rtn != 0)
                    return rtn;
                rtn = stc1.Schema.CompareTo(stc2.Schema);
                if (rtn != 0)
                    return rtn;
                rtn = stc1.Table.CompareTo(stc2.Table);
                if (rtn != 0)
                    return rtn;
                rtn = stc1.Column.CompareTo(stc2.Column);
                if (rtn != 0)
                    return rtn;
                if (stc1.MetaBase.GetType() == stc2.MetaBase.GetType())
                    return rtn = stc1.MetaBase.Name.CompareTo(stc2.MetaBase.Name);
                if (stc1.MetaBase.GetType() == typeof(MetaDimension) && stc2.MetaBase.GetType() == typeof(DimensionAttribute)) return -1;
                if (stc2.MetaBase.GetType() == typeof(MetaDimension) && stc1.MetaBase.GetType() == typeof(DimensionAttribute)) return 1;
                return stc1.MetaBase.Name.CompareTo(stc2.MetaBase.Name);
            });
        }

        private static void MarkEmptyObjects(MetaModel model, Func<string, bool> hasLicense = null)
        {
            //can't over-turn NotChecked flag. only enhances it.
            foreach (MetaDimension dim in model.MetaDimensions)
            {
                // When a license check is supplied and the dimension names a license the caller
                // lacks, the dimension is marked empty and skips all other checks.
                if ((hasLicense != null) && (!string.IsNullOrWhiteSpace(dim.RequiredLicense)) && (!hasLicense(dim.RequiredLicense))) { dim.SetError(ErrorType.EmptyDimension); continue; }
                if (dim.CheckAgainstDataBase)
                {
                    // Query-, FROM-clause- and MiniTable-based dimensions with no RequiredObjects
                    // cannot be checked column by column. They are flagged NotChecked and skip the
                    // emptiness test.
                    if (string.IsNullOrEmpty(dim.RequiredObjects))
                    {
                        if (dim.BasedOnType == BasedOnType.SqlQuery ||
                        dim.BasedOnType == BasedOnType.SqlFromClause ||
                        dim.BasedOnType == BasedOnType.MiniTable)
                        {
                            dim.SetError(ErrorType.NotChecked);
                            continue;
                        }
                    }
                    // mark dim empty if all its attributes are marked invalid
                    bool isEmpty = true;
                    foreach (DimensionAttribute attr in dim.DimensionAttributes)
                    {
                        if (attr.IsValidOrNotChecked)
                        {
                            isEmpty = false;
                            break;
                        }
                    }
                    if (isEmpty)
                        dim.SetError(ErrorType.EmptyDimension);
                }
            }
            foreach (MetaModule mod in model.AllModules)
            {
                // A module is empty only when every one of its dimensions is both checked against
                // the database and invalid. A module with no dimensions is also marked empty.
                bool isEmpty = true;
                foreach (MetaDimension dim in mod.MetaDimensions)
                {
                    if (!dim.CheckAgainstDataBase || dim.IsValidOrNotChecked)
                    {
                        isEmpty = false;
                        break;
                    }
                }
                if (isEmpty) mod.SetError(ErrorType.EmptyModule);
            }
        }

        static void ValidateRequiredObjects(MetaModel model, List<MetaBaseSchemaTableColumn> listTableColumn, List<MetaBaseTuple> listTuple, WelraTro.DataAccess.IDatabase conn)
        {
            // All schema queries go through the supplied connection.
            WelraTro.Toolkit.Data.SchemaHelper helper = WelraTro.Toolkit.Data.SchemaHelper.Create(delegate (string sql) { return conn.ExecuteReader(sql); });
            // Tables are grouped by schema so each schema's column lists can be loaded in one
            // PrepareTableColumns call. Only entries with no explicit database are preloaded;
            // entries naming a database are fetched one at a time below.
            Dictionary<string, UniqueList<string>> preloadDic = new Dictionary<string, UniqueList<string>>();
            foreach (MetaBaseSchemaTableColumn schematablecolumn in listTableColumn)
            {
                if (string.IsNullOrEmpty(schematablecolumn.Database))
                {
                    if (!preloadDic.ContainsKey(schematablecolumn.Schema))
                        preloadDic.Add(schematablecolumn.Schema, new UniqueList<string>());
                    preloadDic[schematablecolumn.Schema].Add(schematablecolumn.Table);
                }
            }
            foreach (string key in preloadDic.Keys)
            {
                helper.PrepareTableColumns(String.Empty, key, preloadDic[key].ToArray());
            }

            foreach (MetaBaseSchemaTableColumn stc in listTableColumn)
            {
                // An empty column list is taken to mean the table does not exist, which gives
                // MissingTable. A column missing from a non-empty list gives MissingColumn.
                IList<string> cols = helper.GetColumnNames(stc.Database, stc.Schema, stc.Table);
                if (cols.Count > 0)
                {
                    // An empty column or "*" checks only that the table exists. Column names are
                    // compared case-insensitively.
                    if (!string.IsNullOrEmpty(stc.Column) && stc.Column != "*" && !cols.Contains(stc.Column, StringComparer.InvariantCultureIgnoreCase))
                    {
                        stc.MetaBase.SetError(ErrorType.MissingColumn, stc.Schema, stc.Table, stc.Column);
                    }	
                }
                else
                {
                    stc.MetaBase.SetError(ErrorType.MissingTable, stc.Schema, stc.Table, stc.Column);
                }
            }

            if (listTuple.Count > 0)
            {
                IList<string[]> list = null;
				// Tuples are checked against the rows of one query, RequiredObjectsQuery, run once
				// for all tuples.
				string sql = model.RequiredObjectsQuery;
				try
				{
				   // If the query throws, the exception is stored with a description and checking
				   // stops. No tuple gets flagged, so a failed query leaves tuple-based objects
				   // valid.
				   list = WelraTro.Toolkit.Data.DataUtils.ReadDataList(sql, delegate(string s) { return conn.ExecuteReader(s); });
				}
				catch (Exception ex)
				{
					string errorMessage = "RequiredObjectsQuery Failed!\r\n" + ex.Message;
					ex.Data.Add("description", errorMessage);
					ExceptionList.Add(ex);
					return;
				}
				foreach (MetaBaseTuple t in listTuple)
                {
                    // If the query returns no rows, found keeps its starting value of false and
                    // every tuple is flagged.
                    bool found = false;
                    foreach (string[] arrReqObjs in list)
                    {
                        found = true;
                        // Each tuple value is compared, case-sensitively, with the value at the
                        // same position in the row, and only as many positions as the tuple has.
                        // The tuple ("A","B") therefore matches the row ("A","B","C").
                        for (int i = 0; i < t.Tuple.GetLength(0); i++)
                        {
                            if (t.Tuple[i] != arrReqObjs[i])
                            {
                                found = false;
                                break;
                            }
                        }
                        if (found) break;
                    }

                    if (!found)
                    {
                        // The error text lists the tuple's values, for example "(A,B)".
                        t.MetaBase.SetError(ErrorType.ReqObjectsQuery, "(" + string.Join(",", t.Tuple) + ")");
                    }
                }
            }
        }

        #endregion

        #region Link Validation

        private static void ValidateLinks(ILinkChecker checker, MetaModel model)
        {
            foreach (MetaDimension dim in model.MetaDimensions)
            {
                // Links are validated for dimensions that are checked against the database or have
                // already been marked invalid.
                if (dim.CheckAgainstDataBase || !dim.IsValidOrNotChecked)
                {
                    foreach (Link lnk in dim.Links)
                    {
                        ValidateLink(checker, lnk);
                    }
                }
            }
        }

        /// <summary>
        /// Validates the link.
        /// </summary>
        /// <param name="lnk">The link.</param>
        private static void ValidateLink(ILinkChecker checker, Link lnk)
        {
            // The link's error is reset first, so its validity reflects only this pass.
            lnk.SetError(ErrorType.None);

            // CheckLink runs only when either attribute list is missing or empty; links that
            // already have both keep their resolved attributes.
            if (lnk.FromAttributes == null || lnk.ToAttributes == null || lnk.FromAttributes.Count == 0 || lnk.ToAttributes.Count == 0)
            {
                checker.CheckLink(lnk);
            }

            // The link is flagged if any source attribute is invalid, or if the source list is
            // still null after CheckLink. Only the first bad attribute is reported.
            if (lnk.IsValidOrNotChecked)
            {
                if (lnk.FromAttributes == null)
                {
                    lnk.SetError(ErrorType.MissingLinkFromAttributes, "", "");
                }
                else
                {
                    foreach (DimensionAttribute attr in lnk.FromAttributes)
                    {
                        if (!attr.IsValidOrNotChecked)
                        {
                            //ordnum -> ordloc
                            lnk.SetError(ErrorType.MissingLinkFromAttributes, attr.MetaDimension.Name, attr.Name);
                            break;
                        }
                    }
                }
            }

            // The target check runs only if the link is still valid or not checked after the
            // source check. Besides the attribute itself, the target attribute's dimension must be
            // valid or not checked.
            if (lnk.IsValidOrNotChecked)
            {
                if (lnk.ToAttributes == null)
                {
                    lnk.SetError(ErrorType.MissingLinkToAttributes, "", "");
                    return;
                }
                else
                {
                    foreach (DimensionAttribute attr in lnk.ToAttributes)
                    {
                        if (!attr.MetaDimension.IsValidOrNotChecked || !attr.IsValidOrNotChecked)
                        {
                            //ordnum -> invloc
                            lnk.SetError(ErrorType.MissingLinkToAttributes, attr.MetaDimension.Name, attr.Name);
                            return;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// A small state machine over the regex tokens. "a.b.c" paths separated by commas go into
        /// listTableColumn, and parenthesised, comma-separated values go into listTuple. For
        /// "dbo.Orders.OrdNum,(A,B)" it yields the path [dbo, Orders, OrdNum] and the tuple [A, B].
        /// It returns false on a misplaced "(", ")" or "." (for example a dot inside a tuple), but
        /// entries added before that point stay in the lists.
        /// </summary>
        internal static bool ParseRequiredObjects(string reqObjects, IList<string[]> listTableColumn, IList<string[]> listTuple)
        {
            List<string> tokens = new List<string>();
            ParseState state = ParseState.Undefined;

            foreach (System.Text.RegularExpressions.Match m in regexReqObject.Matches(reqObjects))
            {
                string token = m.Value;
                switch (token)
                {
                    // An opening parenthesis is accepted only between items, not inside a tuple or
                    // straight after a path without a comma.
                    case "(":
                        if (state == ParseState.Undefined)
                        {
                            state = ParseState.ParsingTuple;
                            tokens.Clear();
                            continue;
                        }
                        return false;
                    case ")":
                        if (state == ParseState.ParsingTuple)
                        {
                            state = ParseState.Undefined;
                            listTuple.Add(tokens.ToArray());
                            tokens.Clear();
                            continue;
                        }
                        return false;
                    case ".":
                        if (state == ParseState.ParsingTableColumn)
                        {
                            continue;
                        }
                        return false;
                    // A comma ends a path. Inside a tuple it only separates values and is skipped.
                    case ",":
                        if (state == ParseState.ParsingTableColumn)
                        {
                            state = ParseState.Undefined;
                            listTableColumn.Add(tokens.ToArray());
                            tokens = new List<string>();
                        }
                        continue;
                    default:
                        break;
                }
                // A literal seen between items starts a new path. Inside a tuple it is added to
                // the current tuple.
                if (state == ParseState.Undefined)
                {
                    tokens = new List<string>();
                    state = ParseState.ParsingTableColumn;
                }
                tokens.Add(token);
            }

            // Input that ends inside an item still keeps that item; an unclosed "(A,B" still adds
            // the tuple [A, B].
            if (state == ParseState.ParsingTuple)
            {
                listTuple.Add(tokens.ToArray());
            }
            else if (state == ParseState.ParsingTableColumn)
            {
                listTableColumn.Add(tokens.ToArray());
            }

            return true;
        }

        private enum ParseState
        {
            Undefined,
            ParsingTuple,
            ParsingTableColumn
        }

        /// <summary>
        /// A token is text inside square brackets (without the brackets, and possibly containing
        /// spaces), a run of word characters, "*", or one of . , ( ). Other characters, including
        /// spaces and the brackets themselves, are skipped. The parser uses only each match's
        /// value, not the group names.
        /// </summary>
        private static System.Text.RegularExpressions.Regex regexReqObject =
            new System.Text.RegularExpressions.Regex(@"(?<lit>(?<=\[)[^\]]+(?=\])|(?:[\w]+)|\*)|(?<sep>[\.\,\(\)])");

        /// <summary>
        /// Exceptions collected while querying the database.
        /// </summary>
        public static List<Exception> ExceptionList = new List<Exception>();

        /// <summary>
        /// Generates hidden period attributes for dimensions linked to the period dimension.
        /// </summary>
        public static void GenerateHiddenPeriodAttributes(MetaModel model, ILinkChecker linkChecker)
        {
            var periodDim = model.PeriodDimension;
            if (periodDim == null)
                return;

            // Walks the period dimension's reverse links from the last index down to the first.
            for (var i = periodDim.ReverseLinks.Count - 1; i >= 0; i--)
            {
                Link l = periodDim.ReverseLinks[i];
                if (l.IsDefaultLink)
                {
                    LinkConditionList linkConditions = linkChecker.AnalyzeLink(l, false);
                    DimensionAttribute seqnumAttr = null, yearAttr = null;
                    // Only equality conditions between two attributes are used. The period-side
                    // name decides the role: a name containing PeriodIn, FiscPer or Index marks
                    // the other side as the sequence number, and a name containing Year marks it
                    // as the year. Later matching conditions replace earlier ones.
                    foreach (LinkCondition k in linkConditions)
                    {
                        if (k.ComparisonOperator == ComparisonOperator.Equal)
                        {
                            if (k.Attribute1 != null && k.Attribute2 != null)
                            {
                                string name2 = k.Attribute2.Name;
                                if (name2.Contains("PeriodIn") || name2.Contains("FiscPer") || name2.Contains("Index"))
                                {
                                    seqnumAttr = k.Attribute1;
                                }
                                else if (name2.Contains("Year") && !name2.Contains("PeriodIn") && !name2.Contains("FiscPer"))
                                {
                                    yearAttr = k.Attribute1;
                                }
                            }
                        }
                    }
                    // The attribute is created only when both parts were found and the source
                    // dimension does not already have one, so repeated calls add it once.
                    if (yearAttr != null && seqnumAttr != null && !l.FromDimension.DimensionAttributes.Contains(HIDDEN_PERIOD_ATTRIBUTE_NAME))
                    {
                        DimensionAttribute attr = model.CreateAttribute(l.FromDimension, HIDDEN_PERIOD_ATTRIBUTE_NAME, null);

                        attr.DataType = DataType.Text;
                        attr.Visibility = Visibility.Never;
                        attr.FormulaType = FormulaType.SqlExpression;
                        // Column formulas are wrapped in brackets to form column references; other
                        // formulas are put in as expressions.
                        string yeaName = yearAttr.FormulaType == FormulaType.SqlColumn ? "[" + yearAttr.Formula + "]" : yearAttr.Formula,
                        seqNum = seqnumAttr.FormulaType == FormulaType.SqlColumn ? "[" + seqnumAttr.Formula + "]" : seqnumAttr.Formula;
                        // Builds a text key from a 4-digit zero-padded year and a 2-digit
                        // zero-padded sequence. A year value of 24 and a sequence value of 3 give
                        // "0024" + "03" = "002403".
                        attr.Formula = string.Format("RIGHT(REPLICATE('0',{1}) + CAST({0} as nvarchar({1})),{1}) + RIGHT(REPLICATE('0',{3}) + CAST({2} as nvarchar({3})), {3})", yeaName, 4, seqNum, 2);
                    }

                }
            }
        }
        /// <summary>
        /// Replaces a character in the SQL formulas of all attributes and attribute templates.
        /// </summary>
        public static bool NavisionReplace(MetaModel model, char fromChar, char toChar)
        {
            // Covers attributes and attribute templates of both model dimensions and templates.
            // The result is always true.
            foreach (MetaDimension dim in model.MetaDimensions)
            {
                foreach (DimensionAttribute attr in dim.DimensionAttributes)
                {
                    ReplaceFormula(attr, fromChar, toChar);
                }
                foreach (DimensionAttribute attr in dim.AttributeTemplates)
                {
                    ReplaceFormula(attr, fromChar, toChar);
                }
            }
            foreach (MetaDimension dim in model.Templates)
            {
                foreach (DimensionAttribute attr in dim.DimensionAttributes)
                {
                    ReplaceFormula(attr, fromChar, toChar);
                }
                foreach (DimensionAttribute attr in dim.AttributeTemplates)
                {
                    ReplaceFormula(attr, fromChar, toChar);
                }
            }
            return true;
        }

        private static void ReplaceFormula(DimensionAttribute attr, char fromChar, char toChar)
        {
            // Only the SQL formula types (column, expression, subquery) are rewritten; other
            // formulas are left alone. Every occurrence of fromChar is replaced.
            if (attr.FormulaType == FormulaType.SqlColumn || attr.FormulaType == FormulaType.SqlExpression || attr.FormulaType == FormulaType.SqlSubquery)
            {
                attr.Formula = attr.Formula.Replace(fromChar, toChar);
            }
        }
        public static string GetCurrentSystemVersion(MetaModel model, WelraTro.DataAccess.IDatabase conn, string systemDatabase)
        {
            string systemVersion = null;
            // Needs a model, a connection and a non-empty SystemVersionQuery; otherwise no query
            // runs and an empty string is returned.
            if (model != null && conn != null && !string.IsNullOrEmpty(model.SystemVersionQuery))
            {
                // The {DataSource.Database} placeholder is replaced with the system database name
                // wrapped in brackets.
                var sql = model.SystemVersionQuery.Replace("{DataSource.Database}", StringUtils.WithBrackets(systemDatabase));
                try
                {
                    // On failure the exception goes into ExceptionList and the version stays null,
                    // which the return turns into an empty string.
                    systemVersion = Convert.ToString(conn.ExecuteScalar(sql));
                }
                catch (Exception ex)
                {
                    var errorMessage = "SystemVersionQuery Failed!\r\n" + ex.Message;
                    ex.Data.Add("description", errorMessage);
                    ExceptionList.Add(ex);
                }
            }
            return systemVersion ?? string.Empty;
        }
    }
}
