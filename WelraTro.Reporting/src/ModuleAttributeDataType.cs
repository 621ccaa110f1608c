/*
 * Data types of module attributes, with Object at -1 and Text at zero.
 */
using System;

namespace WelraTro.Reporting
{
    public enum ModuleAttributeDataType
    {
	    Object = -1,
	    Text = 0,
	    Number = 1,
	    Money = 2,
	    DateTime = 3,
	    Long = 4,
		Boolean = 5,
		Dynamic = 6,
	    HyperLink = 7
    }
}
