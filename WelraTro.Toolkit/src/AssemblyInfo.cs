using System;
using System.Collections.Generic;

namespace WelraTro.Toolkit
{
    public struct AssemblyInfo
    {
        public string Title { get; internal set; }
        public Version Version { get; internal set; }
        public string InformationalVersion { get; internal set; }
        public string Description { get; internal set; }
        public string Product { get; internal set; }
        public string Copyright { get; internal set; }
        public string Company { get; internal set; }
        public string Guid { get; internal set; }
        public IDictionary<string, string> MetaData { get; internal set; }
    }
}
