/*
 * Reads identity and descriptive data of assemblies: the folder they load from, a build time
 * derived from version numbers, strong-name keys, and attributes collected into an AssemblyInfo.
 * GetAssemblyInfo is the core. The static properties apply it, or GetName, to
 * Assembly.GetCallingAssembly(), so they describe the assembly whose code reads them and rebuild
 * the whole info on each read. CheckStrongNames relies on GetStrongName throwing for unsigned
 * assemblies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Policy;

namespace WelraTro.Toolkit
{
    public static class AssemblyUtils
    {
        private static AssemblyName GetName(Assembly assembly)
        {
            // Parses the FullName display string into an AssemblyName, from which the Version is
            // read.
            return new AssemblyName(assembly.FullName);
        }
        public static string GetAssemblyPath(Assembly assembly)
        {
            // CodeBase is a URI, so it is parsed and its local path used; the result is the folder
            // holding the assembly, without the file name.
            Uri uri = new Uri(assembly.CodeBase);
            return Path.GetDirectoryName(uri.LocalPath);
        }
        /// <summary>
        /// Treats Build as a count of days and Revision as a count of two-second units, both
        /// measured from the fixed base day below: Build 3 and Revision 100 give three days and 200
        /// seconds past midnight of that day. One hour is added when the local time zone is in
        /// daylight saving time at the moment of the call, whatever the computed date.
        /// </summary>
        public static DateTime GetAssemblyBuildDate(Version ver)
        {
            DateTime dt = new DateTime(2000, 1, 1);
            dt = dt.AddDays(ver.Build);
            dt = dt.AddSeconds(ver.Revision * 2);
            if (TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now))
                dt = dt.AddHours(1);
            return dt;
        }
        public static StrongName GetStrongName(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");

            // The name is taken from the loaded assembly, so the full public key is available,
            // not only the key token held in FullName.
            AssemblyName an = assembly.GetName();
            byte[] publicKey = an.GetPublicKey();
            if (publicKey == null || publicKey.Length == 0)
                throw new InvalidOperationException(string.Format("{0} is not strong name signed.", assembly));

            return new StrongName(new StrongNamePublicKeyBlob(publicKey), an.Name, an.Version);
        }
        /// <summary>
        /// True when both assemblies are strong-name signed with equal public key blobs. An
        /// unsigned assembly makes GetStrongName throw InvalidOperationException, which is caught
        /// here as false; the ArgumentNullException for a null assembly is not caught.
        /// </summary>
        public static bool CheckStrongNames(Assembly currentAssembly, Assembly loadedAssembly)
        {
            try
            {
                var currentName = GetStrongName(currentAssembly);
                var loadedName = GetStrongName(loadedAssembly);

                return currentName.PublicKey.Equals(loadedName.PublicKey);
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public static AssemblyInfo GetAssemblyInfo()
        {
            return GetAssemblyInfo(Assembly.GetEntryAssembly());
        }
        /// <summary>
        /// A missing attribute, or one with a null value, yields an empty string. The title falls
        /// back to the file name in CodeBase when the title attribute is absent or empty.
        /// </summary>
        public static AssemblyInfo GetAssemblyInfo(Assembly assembly)
        {
            var stopwatch = Stopwatch.StartNew();
            var result = new AssemblyInfo();
            var attrTitle = TypeUtils.GetAttribute<AssemblyTitleAttribute>(assembly);
            result.Version = GetName(assembly).Version;
            var attrInfoVersion = TypeUtils.GetAttribute<AssemblyInformationalVersionAttribute>(assembly);
            result.InformationalVersion = attrInfoVersion == null || attrInfoVersion.InformationalVersion == null ? string.Empty : attrInfoVersion.InformationalVersion;
            result.Title = (attrTitle != null) && !string.IsNullOrEmpty(attrTitle.Title) ? attrTitle.Title :
                           Path.GetFileNameWithoutExtension(assembly.CodeBase);
            var attrDescript = TypeUtils.GetAttribute<AssemblyDescriptionAttribute>(assembly);
            result.Description = attrDescript == null || attrDescript.Description == null ? string.Empty : attrDescript.Description;
            var attrProduct = TypeUtils.GetAttribute<AssemblyProductAttribute>(assembly);
            result.Product = attrProduct == null || attrProduct.Product == null ? string.Empty : attrProduct.Product;
            var attrCopyright = TypeUtils.GetAttribute<AssemblyCopyrightAttribute>(assembly);
            result.Copyright = attrCopyright == null || attrCopyright.Copyright == null ? string.Empty : attrCopyright.Copyright;
            var attrCompany = TypeUtils.GetAttribute<AssemblyCompanyAttribute>(assembly);
            result.Company = attrCompany == null || attrCompany.Company == null ? string.Empty : attrCompany.Company;
            var attrGuid = TypeUtils.GetAttribute<GuidAttribute>(assembly);
            result.Guid = (attrGuid != null) ? attrGuid.Value : string.Empty;
            // MetaData is assigned only when at least one AssemblyMetadataAttribute exists;
            // Dictionary.Add throws if two of them share a key.
            var metaItems = assembly.GetCustomAttributes(typeof(AssemblyMetadataAttribute), inherit: true);
            if (metaItems.Length > 0)
            {
                result.MetaData = new Dictionary<string, string>();
                foreach (AssemblyMetadataAttribute metaItem in metaItems)
                {
                    result.MetaData.Add(metaItem.Key, metaItem.Value);
                }
            }
            // Logs the elapsed time of the lookup through the performance logger.
            Logger.Performance.LogVerbose(stopwatch);
            return result;
        }
        public static string AssemblyTitle
        {
            get
            {
                return GetAssemblyInfo(Assembly.GetCallingAssembly()).Title;
            }
        }
        public static Version AssemblyVersion
        {
            get
            {
                return GetName(Assembly.GetCallingAssembly()).Version;
            }
        }
        public static string AssemblyFileVersion
        {
            get
            {
                // Reads the file version from the calling assembly's file on disk via Location,
                // not from its attributes.
                return FileVersionInfo.GetVersionInfo(Assembly.GetCallingAssembly().Location).FileVersion;
            }
        }
        public static string AssemblyInformationalVersion
        {
            get
            {
                return GetAssemblyInfo(Assembly.GetCallingAssembly()).InformationalVersion;
            }
        }
        public static string AssemblyDescription
        {
            get
            {
                return GetAssemblyInfo(Assembly.GetCallingAssembly()).Description;
            }
        }
        public static string AssemblyProduct
        {
            get
            {
                return GetAssemblyInfo(Assembly.GetCallingAssembly()).Product;
            }
        }
        public static string AssemblyCopyright
        {
            get
            {
                return GetAssemblyInfo(Assembly.GetCallingAssembly()).Copyright;
            }
        }
        public static string AssemblyCompany
        {
            get
            {
                return GetAssemblyInfo(Assembly.GetCallingAssembly()).Company;
            }
        }
        public static string AssemblyGuid
        {
            get
            {
                return GetAssemblyInfo(Assembly.GetCallingAssembly()).Guid;
            }
        }
        /// <summary>
        /// Looks the attribute up on the calling assembly.
        /// </summary>
        public static T GetAttribute<T>() where T : Attribute
        {
            return TypeUtils.GetAttribute<T>(Assembly.GetCallingAssembly());
        }

    }
}
