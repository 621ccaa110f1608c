/*
 * Thrown by DataUtils.GetColumn when the table has no column of the requested name; the message
 * quotes that name.
 */
using System;

namespace WelraTro.Toolkit.Data {
    public class DataColumnNotFoundException : Exception {

        public DataColumnNotFoundException(string columnName) : base($"Column '{columnName}' not found") { }

    }
}
