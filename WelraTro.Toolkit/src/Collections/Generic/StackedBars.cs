using System;

namespace WelraTro.Toolkit.Collections.Generic
{
    /// <summary>
    /// Run only invokes the function, and Dispose does nothing; the tag, sort and minimum-duration
    /// settings are not used by either.
    /// </summary>
    internal class StackedBars : IDisposable
    {
        /// <summary>
        /// An entry in the stackedBar
        /// </summary>
        private struct Entry
        {
            /// <summary>
            /// Tag of the entry
            /// </summary>
            internal string Tag { get; set; }
            /// <summary>
            /// Begin of the entry
            /// </summary>
            internal long Begin { get; set; }
            /// <summary>
            /// End of the entry
            /// </summary>
            internal long End { get; set; }

            /// <summary>
            /// Duration = End - Begin
            /// </summary>
            internal long Duration
            {
                get
                {
                    return End - Begin;
                }
            }
        }

        /// <summary>
        /// Set to true when the entries should be sorted by start time rather than end time
        /// </summary>
        internal bool SortByStart { get; set; }

        /// <summary>
        ///  MinDuration used for logging
        /// </summary>
        internal long MinDuration { get; set; }

        /// <summary>
        ///  Number of digits (for indexing)
        /// </summary>
        private readonly int _digits = 1;

        /// <summary>
        /// StackedBar constructor
        /// </summary>
        internal StackedBars(int count, int size = 100)
        {
            // The digit count of the count is used for index width. For example, a count of 250
            // gives floor(2.39) + 1 = 3. Counts of zero or less keep 1, which also avoids Log10 of
            // 0.
            if (count > 0)
                _digits = (int)(Math.Floor(Math.Log10(count)) + 1);
        }

        /// <summary>
        /// Run a function
        /// </summary>
        internal T Run<T>(long index, Func<T> fct)
        {
            // The index is ignored; the function's result or exception passes straight through.
            return fct();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        void IDisposable.Dispose()
        {
        }
    }
}
