/*
 * A named function with an optional string argument array, copyable through a constructor that
 * gives the copy its own array.
 */
using System.Diagnostics;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Definition
{
    [DebuggerDisplay("{Name}")]
    public class FunctionItem : NamedObject
    {
        public FunctionItem()
        {
        }

        public FunctionItem(string name)
            : this(name, null)
        {
        }

        public FunctionItem(string name, string[] args)
        {
            Name = name;
            Arguments = args;
        }

        public FunctionItem(FunctionItem source)
        {
            Name = source.Name;
            // Array.Clone makes a new array holding the same strings, so replacing an element in
            // one array leaves the other unchanged. A null array stays null in the copy.
            if (source.Arguments != null)
                Arguments = (string[])source.Arguments.Clone();
        }

        public string[] Arguments { get; set; }

        public FunctionItem Clone()
        {
            return new FunctionItem(this);
        }
    }
}
