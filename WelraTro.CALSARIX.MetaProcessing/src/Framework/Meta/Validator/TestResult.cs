
/*
 * Holds one check finding: a severity, the meta object concerned (possibly null) and a message;
 * IsOK is true only for Severity.None.
 */
namespace WelraTro.Framework.Meta.Validator
{
    public struct TestResult
    {
        public Severity Severity;
        public MetaBase MetaObject;
        public string Message;

        public TestResult(Severity s, MetaBase metaBase, string m)
        {
            Severity = s;
            MetaObject = metaBase;
            Message = m;
        }
        public bool IsOK
        {
            get { return Severity == Severity.None; }
        }
    }

}
