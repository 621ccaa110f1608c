using System;
using System.Globalization;

namespace WelraTro.Globalization
{
    /// <summary>
    /// Static holder for the lookup callback, default culture and missing-resource behaviour; set
    /// up through Configure, since the constructor is private.
    /// </summary>
    public class GlobalizationConfiguration
    {
        /// <summary>
        /// Gets undnerlying resource
        /// </summary>        
        /// <remarks>
        /// First parameter is the key and <c>value</c> is the resource primary key.
        /// The value returned is the resource content
        /// </remarks>
        public static Func<string, string> GetResourceCallback  { get; protected set; }

        /// <summary>
        /// Gets the default culture
        /// </summary>
        public static CultureInfo DefaultCulture { get; protected set; }

        /// <summary>
        /// Settable so callers can replace the handler; Configure resets it to the default each
        /// time it runs.
        /// </summary>
        public static Func<string, CultureInfo, Resource> MissingResourceCallback  { get; set; }
        public static Func<string, CultureInfo, Resource> DefaultMissingResourceCallback  { get; private set; }

        private GlobalizationConfiguration() { }

        /// <summary>
        /// Calling this again overwrites every setting, including any custom
        /// MissingResourceCallback.
        /// </summary>
        public static void Configure(Func<string, string> getResourceCallback, CultureInfo defaultCulture)
        {
            GetResourceCallback = getResourceCallback;
            DefaultCulture = defaultCulture;


            // default missing resource cases
            DefaultMissingResourceCallback = (key, culture) =>
            {
                // special case when root culture.
                // This means there are resources in default and let's not use the own culture
                if (culture.Equals(CultureInfo.InvariantCulture))
                {
                    // The invariant culture has no further parent to fall back to, so a miss here
                    // always throws.
                    throw new Exception("Missing resource for '" + key + "' and culture '" + culture.ToString() + "'. No fallback is available.");
                }


                // Another special case
                // When Fallback for the specified culture lead to the same culture, we have nothing to do
                else if (culture.Parent.Equals(culture))
                {
                    // A culture whose parent equals itself would loop forever on fallback, so it
                    // throws instead.
                    throw new Exception("Missing resource for '" + key + "' and culture '" + culture.ToString() + "'. The culture fallback failed because the parent culture is the same as the current ("+ culture?.ToString() + ").");
                }

                // Null means no replacement resource; the caller may then try the parent culture.
                return null;
            };

            MissingResourceCallback = DefaultMissingResourceCallback;
        }

    }
}
