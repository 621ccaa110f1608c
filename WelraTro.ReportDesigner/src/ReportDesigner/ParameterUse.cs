/*
 * Holds expression collections for a parameter, and the constructor gives Expressions an empty
 * collection ready to add to.
 */
namespace WelraTro.ReportDesigner
{
    using WelraTro.Reporting;

    internal class ParameterUse
    {
        public ParameterUse()
        {
            Expressions = new ExpressionInfoCollection();
        }

        internal ExpressionInfoCollection Expressions { get; private set; }
        internal ExpressionInfoCollection StorageMappings { get; private set; }
    }
}
