namespace WelraTro.Toolkit.Data
{
    //
    // Summary:
    //     An abstract base class for select statements such as RawQuery.
    public abstract class SelectStatement: QueryStatement
    {
    }
}
