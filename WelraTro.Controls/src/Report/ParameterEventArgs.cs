/*
 * Defines event argument types for parameter controls: a base that carries the parameter name, a
 * change notification that adds nothing to it, and a lookup type that carries a context object and
 * a settable result.
 */
using System;

namespace WelraTro.Controls.Report
{
    public class ParameterEventArgs : EventArgs
    {
        public string ParameterName { get; set; }

        /// <summary>
        /// The constructors are protected, so only derived argument types are ever created.
        /// </summary>
        protected ParameterEventArgs() { }

        protected ParameterEventArgs(string name)
        {
            this.ParameterName = name;
        }
    }

    public class ParameterChangedEventArgs : ParameterEventArgs
    {
        internal ParameterChangedEventArgs() { }

        internal ParameterChangedEventArgs(string name) : base(name) { }
    }

    public class ParameterLookupEventArgs : ParameterEventArgs
    {
        public object Context { get; set; }

        public object Result { get; set; }

        internal ParameterLookupEventArgs() { }

        /// <summary>
        /// This form takes only a context and leaves ParameterName null.
        /// </summary>
        internal ParameterLookupEventArgs(object context) : this(null, context) { }

        internal ParameterLookupEventArgs(string name, object context)
            : base(name)
        {
            this.Context = context;
        }
    }
}
