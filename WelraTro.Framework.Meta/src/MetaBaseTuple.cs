/*
 * Pairs a MetaBase object with an array of strings; the debugger shows its LongName and the
 * strings joined by commas.
 */
namespace WelraTro.Framework.Meta
{
    using System.Diagnostics;

    [DebuggerDisplay("{MetaBase.LongName,nq}: {System.String.Join(\",\", Tuple),nq}")]
    public struct MetaBaseTuple
    {
        public MetaBase MetaBase;
        public string[] Tuple;

        public MetaBaseTuple(MetaBase mb, string[] tuple)
        {
            this.MetaBase = mb;
            this.Tuple = tuple;
        }
    }
}
