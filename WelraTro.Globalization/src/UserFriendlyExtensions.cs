using System;

namespace WelraTro.Globalization
{
    /// <summary>
    /// The search is depth-first: aggregate inner exceptions in order, then the single
    /// InnerException chain.
    /// </summary>
    public static class UserFriendlyExtensions
    {
        /// <summary>
        /// Drill down on this exception, its inner exceptions and aggregates, to find a <see cref="UserFriendlyException"/>, or <c>NULL</c>, if not present.
        /// </summary>
        public static Exception FindUserFriendlyException(this Exception ex)
        {
            if (ex is IUserFriendlyException)
                return ex;

            if (ex is AggregateException ae)
            {
                foreach (Exception inner in ae.InnerExceptions)
                {
                    Exception uf = FindUserFriendlyException(inner);
                    if (uf != null)
                        return uf;
                }

                // An aggregate with no match stops here; its own InnerException is not looked at
                // again.
                return null;
            }

            // Null input reaches this point and returns null.
            Exception innerException = ex?.InnerException;
            if (null == innerException)
                return null;

            return FindUserFriendlyException(innerException);
        }
    }
}
