/*
 * Names three ways a link can be followed: forward, reverse, both.
 */
namespace WelraTro.Framework.Meta.LinkAnalyzer
{
	public enum LinkDirection
	{
		Forward,
		Reverse,
		Both
	}
}
