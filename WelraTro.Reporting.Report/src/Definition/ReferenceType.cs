using System;

namespace WelraTro.Reporting.Report.Definition
{
    /// <summary>
    /// Controls the way that WelraTro references elements within a Report.
    /// </summary>
    [Flags]
    public enum ReferenceType
    {
        /// <summary>
        /// References are given automatic names
        /// </summary>
        Auto = 0,
        /// <summary>
        /// References are applied by Row
        /// </summary>
        Row = 0x1,
        /// <summary>
        /// References are applied  by Column
        /// </summary>
        Column = 0x2,
        /// <summary>
        /// References are applied to Rows and Columns
        /// </summary>
        Cross = Row | Column,
    };
}
