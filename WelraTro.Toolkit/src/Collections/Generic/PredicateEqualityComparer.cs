using System.Collections.Generic;

namespace WelraTro.Toolkit.Collections.Generic
{
    /// <summary>
    /// Equality comparer that uses a predicate
    /// </summary>
    public sealed class PredicateEqualityComparer<T> : IEqualityComparer<T>
    {
        /// <summary>
        /// Predicate
        /// </summary>
        private readonly System.Func<T, T, bool> _predicate;

        /// <summary>
        /// Predicate equality comparer
        /// </summary>
        public PredicateEqualityComparer(System.Func<T, T, bool> predicate)
        {
            _predicate = predicate;
        }

        /// <summary>
        /// Equals
        /// </summary>
        public bool Equals(T x, T y)
        {
            // Two default values compare equal, and a default compared with a non-default is
            // unequal; the predicate only ever sees two non-default values.
            if (EqualityComparer<T>.Default.Equals(x, default(T)))
            {
                return EqualityComparer<T>.Default.Equals(y, default(T));
            }

            if (EqualityComparer<T>.Default.Equals(y, default(T)))
            {
                return false;
            }

            return _predicate(x, y);
        }

        /// <summary>
        /// Hash code
        /// </summary>
        public int GetHashCode(T obj)
        {
            // A constant hash puts every item in the same bucket, so hashed collections decide
            // equality through the predicate alone, with linear lookups.
            return 0;
        }
    }
}
