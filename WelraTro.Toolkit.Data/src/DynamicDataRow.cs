/*
 * Lets a DataRow be read through dynamic member access, one column per member name.
 */
using System.Data;
using System.Dynamic;

namespace WelraTro.Toolkit.Data
{
    internal sealed class DynamicDataRow : DynamicObject
    {
        private readonly DataRow _row;
        internal DynamicDataRow(DataRow row) => _row = row;

        /// <summary>
        /// An unknown column name returns false, so the dynamic read fails at run time.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (_row.Table.Columns.Contains(binder.Name))
            {
                result = _row[binder.Name];
                return true;
            }
            result = null;
            return false;
        }
    }
}
