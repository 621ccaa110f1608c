/*
 * Attribute, applied at most once per class or struct, carrying persistence settings: whether to
 * persist, table names, compression and a transformer type.
 */
namespace WelraTro.Toolkit.Storage {
  using System;

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
  public class RepositoryPersistableAttribute : ObjectAdapterAttribute {
    public bool Persist { get; set; }

    public string TableName { get; set; }
    public string OldTableName { get; set; }
    public bool Compress { get; set; }

    public Type TransformerType { get; set; }

    /// <summary>
    /// The parameterless form persists with a null table name.
    /// </summary>
    public RepositoryPersistableAttribute() : this(true, null) {
    }

    public RepositoryPersistableAttribute(bool persist) : this(persist, null) {
    }

    public RepositoryPersistableAttribute(bool persist, string tableName) {
      this.Persist   = persist;
      this.TableName = tableName;
      // Every constructor chains here, so Compress starts false.
      this.Compress  = false;
    }
  }
}
