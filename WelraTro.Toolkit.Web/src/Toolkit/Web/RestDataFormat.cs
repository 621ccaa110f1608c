/*
 * Names the two payload formats a REST exchange can use.
 */
namespace Toolkit.Web
{
    public enum RestDataFormat { Xml, Json }
}
