/*
 * Specialises the named-object collection for TemplateToken entries, adding no members.
 */
namespace WelraTro.Toolkit.StringTemplate
{
	internal class TemplateTokenCollection : NamedObjectCollection<TemplateToken>
	{}
}
