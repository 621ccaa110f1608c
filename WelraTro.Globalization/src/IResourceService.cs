using System.Collections.Generic;
using System.Globalization;

namespace WelraTro.Globalization
{
    /// <summary>
    /// IResource Service
    /// </summary>
    public interface IResourceProvider
    {
        /// <summary>
        /// Gets all supported cultures by this resource service. 
        /// </summary>
        IEnumerable<CultureInfo> GetAllCultures();

        /// <summary>
        /// Gets the entire resource for the specified culture and partName
        /// </summary>
        /// <param name="partName"></param>
        /// <param name="culture"></param>
        IEnumerable<Resource> GetResources(string partName, CultureInfo culture);

        /// <summary>
        /// Gets the entire resource for the specified culture and partName
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        IEnumerable<Resource> GetResources(CultureInfo culture);

        /// <summary>
        /// Gets a specific resource based on the key and culture
        /// </summary>
        /// <param name="key"></param>
        /// <param name="culture">If not specified, it will look up in the cultures other tan invariant</param>
        /// <param name="fallbackOnMissingResource">Default is true. Behavior to run when a resource is not found</param>
        /// <returns></returns>
        Resource GetResource(string key, CultureInfo culture, bool fallbackOnMissingResource = true);

        /// <summary>
        ///  Importst a resource part name into this resourceservice
        /// </summary>        
        void Import(string resourcePartName, IResourceProvider fromResourceService);
    }

    /// <summary>
    /// Consumer-facing lookup; unlike IResourceProvider it offers no import or culture listing and
    /// returns a read-only collection per culture.
    /// </summary>
    public interface IResourceService
    {
        /// <summary>
        /// Gets the entire resource for the specified culture and partName
        /// </summary>
        /// <param name="partName"></param>
        /// <param name="culture"></param>
        IEnumerable<Resource> GetResources(string partName, CultureInfo culture);

        /// <summary>
        /// Gets the entire resource for the specified culture and partName
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        IReadOnlyCollection<Resource> GetResources(CultureInfo culture);

        /// <summary>
        /// Gets a specific resource based on the key and culture
        /// </summary>
        /// <param name="key"></param>
        /// <param name="culture">If not specified, it will look up in the cultures other tan invariant</param>
        /// <param name="fallbackOnMissingResource">Default is true. Behavior to run when a resource is not found</param>
        /// <returns></returns>
        Resource GetResource(string key, CultureInfo culture, bool fallbackOnMissingResource = true);

        /// <summary>
        /// Checks if resource exists with the giving key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="culture"></param>
        /// <param name="fallbackOnMissingResource"></param>
        /// <returns></returns>
        bool ResourceExists(string key, CultureInfo culture, bool fallbackOnMissingResource = true);
    }
}
