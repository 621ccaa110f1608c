/*
 * Kinds of module information items, from module and dimension down to fact attributes.
 */
using System;

namespace WelraTro.Reporting
{
    public enum ModuleInfoType
    {
	    Module = 0,
	    Dimension = 1,
	    Attribute = 2,
		HiddenItems = 3,
        FactSet = 4,
        Tree = 5,
        FactAttribute = 6,
        Undefined = 7
    }
}
