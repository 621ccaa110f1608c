/*
 * Attribute kinds of a tree dimension, numbered from one, covering node identity, level, parent
 * details, order, tree id and percentage.
 */
using WelraTro.Framework.Meta;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;

namespace WelraTro.Reporting
{
    public enum TreeAttributeType
    {
        Id = 1,
        Description = 2,
        LevelNo = 3,
        ParentId = 4,
        ParentDescription = 5,
        SequenceNo = 6,
        TreeId = 7,
        Percentage = 8
    }
}
