/*
 * A serializable collection of SqlOM With items, with an internal constructor that copies another
 * collection.
 */
using System;
using System.Collections.Generic;
using WelraTro.Toolkit.Data.SqlOM;

namespace WelraTro.Toolkit.Data
{
    /// <summary>
    /// Represents WITH term
    /// </summary>
    [Serializable()]
    public class WithCollection : SQLOMCollection<WelraTro.Toolkit.Data.SqlOM.With>
    {
        public WithCollection()
        { }

        /// <summary>
        /// Copies the items of coll in order; a null coll gives an empty collection.
        /// </summary>
        internal WithCollection(WithCollection coll)
        {
            this.AddRange(coll);
        }
    }
}
