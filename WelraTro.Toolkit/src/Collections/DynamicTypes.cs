/*
 * Lists a null case plus seven numeric, date and string value kinds.
 */
namespace WelraTro.Toolkit.Collections
{
    internal enum DynamicTypes
    {
        Null,
        Int,
        Long,
        Float,
        Double,
        Decimal,
        DateTime,
        String
    }
}
