// The product's own assemblies loaded in this application domain, scanned for entity classes.
using System;
using System.Linq;
using System.Reflection;

namespace WelraTro.Toolkit.Reflection
{
    public static class AssemblyHelper
    {
        public static Assembly[] SolrodorAssemblies
        {
            get { return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.GetName().Name.StartsWith("WelraTro")).ToArray(); }
        }
    }
}
