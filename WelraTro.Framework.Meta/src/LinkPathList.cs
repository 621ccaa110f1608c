/*
 * List of candidate link paths, with helpers that list the distinct via-dimension name lists and
 * filter paths by the model's linking rules.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace WelraTro.Framework.Meta
{
    internal class LinkPathList : List<LinkPath>
    {
        internal string[] GetUniqueDimensionNames()
        {
            List<string> ret = new List<string>();
            foreach (LinkPath lnkPath in this)
            {
                // Paths through the same dimensions collapse into one entry, keyed by the name
                // list that GetNameList builds.
                string dimNameList = lnkPath.ViaDimensions.GetNameList(true);
                if (!ret.Contains(dimNameList))
                    ret.Add(lnkPath.ViaDimensions.GetNameList(true));
            }
            return ret.ToArray();
        }

        internal LinkPathList FindLinkPathViaFactset(MetaModel model, MetaDimensionList factSets)
        {
            LinkPathList ret = new LinkPathList();
            foreach (LinkPath path in this)
            {
                // A single link always passes. A longer path must meet the first model rule that
                // applies: with LinkOnlyOneDirection it must not reverse direction; with
                // LinkOnlyViaFactset each factset it goes through must be in factSets, where a
                // null factSets accepts all and a path through no factset passes; otherwise
                // ArrayUtils must report its via factsets as non-empty.
                if (path.Count == 1)
                    ret.Add(path);
                else
                {
                    bool ok = false;
                    IEnumerable<MetaDimension> viaFactsets = path.ViaDimensions.FindByType(DimensionType.Factset);

                    if (model.LinkOnlyOneDirection)
                        ok = path.OneDirectionOnly;
                    else if (model.LinkOnlyViaFactset)
                    {
                        ok = true;
                        foreach (MetaDimension dim in viaFactsets)
                        {
                            if (factSets != null && !factSets.Contains(dim))
                            {
                                ok = false;
                                break;
                            }
                        }
                    }
                    else
                        ok = !WelraTro.Toolkit.ArrayUtils.IsNullOrEmpty((IEnumerable)viaFactsets);

                    if (ok)
                        ret.Add(path);
                }
            }
            return ret;
        }
    }
}
