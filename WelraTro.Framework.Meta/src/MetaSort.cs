/*
 * Sorts the collections of a meta model in place without marking the model as changed: first the
 * top-level lists, then the attribute and link lists inside each dimension. Each list uses the
 * CompareTo overload that matches its element type. Every overload ends with the same
 * tie-breakers: sequence number, then the display name from the term provider when one is given,
 * otherwise the plain name. Dimensions and dimension attributes first compare their type enum, so
 * items of one kind stay together before sequence numbers are looked at.
 */
namespace WelraTro.Framework.Meta
{
    using System;
    using System.Diagnostics;
    using WelraTro.Toolkit;
    using WelraTro.Meta;

    public static class MetaSort
    {
        /// <summary>
        /// Passes no term provider to the full overload, so ties are settled by plain names.
        /// </summary>
        public static void Sort(this MetaModel model, bool ignoreCase = false)
        {
            Sort(model, null, ignoreCase);
        }

        /// <summary>
        /// sorts model.
        /// resets LastModifiedDate and IsModified to what they were when passed.
        /// </summary>
        public static void Sort(this MetaModel model, IMetaTermProvider termProvider = null, bool ignoreCase = false)
        {
            // The stopwatch's result is not kept.
            Stopwatch.StartNew();

            // Sorting must not mark the model as changed, so these values are restored at the end.
            var origModified = model.IsModified;
            var origLastModifiedDate = model.LastModifiedDate;
            model.AllModules
                .Sort((mod1, mod2) => CompareTo(mod1, mod2, termProvider, ignoreCase));
            model.RootModules
                .Sort((mod1, mod2) => CompareTo(mod1, mod2, termProvider, ignoreCase));

            model.MetaDimensions
                .Sort((dim1, dim2) => CompareTo(dim1, dim2, termProvider, ignoreCase));

            model.Templates
                .Sort((t1, t2) => CompareTo(t1, t2, termProvider, ignoreCase));

            // Runs after MetaDimensions has been sorted. Only the lists inside each dimension are
            // reordered here; the order of the dimensions themselves does not change.
            foreach (MetaDimension dim in model.MetaDimensions)
            {
                dim.AttributeTemplates
                    .Sort((attr1, attr2) => CompareTo(attr1, attr2, termProvider, ignoreCase));

                dim.DimensionAttributes
                    .Sort((attr1, attr2) => CompareTo(attr1, attr2, termProvider, ignoreCase));

                dim.LinkTemplates
                    .Sort((link1, link2) => CompareTo(link1, link2, termProvider, ignoreCase));

                dim.Links
                    .Sort((link1, link2) => CompareTo(link1, link2, termProvider, ignoreCase));
            }

            model.FunctionDefinitions
                .Sort((func1, func2) => CompareTo(func1, func2, termProvider, ignoreCase));

            model.TermDictionaries
                .Sort((dic1, dic2) => CompareTo(dic1, dic2, termProvider, ignoreCase));


            model.IsModified = origModified;
            model.LastModifiedDate = origLastModifiedDate;
        }

        private static int CompareTo(MetaDimension dim1, MetaDimension dim2, IMetaTermProvider termProvider, bool ignoreCase)
        {
            // The type comparison comes first, so every dimension of a lower DimensionType sorts
            // before any of a higher type, whatever their sequence numbers or names.
            int final = dim1.DimensionType.CompareTo(dim2.DimensionType);

            // Sequence numbers are used only when both dimensions enable them.
            if (final == 0 && dim1.UseSequenceNumber && dim2.UseSequenceNumber)
            {
                final = CompareSequenceNumber(dim1, dim2);
            }

            // The ignoreCase flag affects only these text comparisons, never the enum or sequence
            // number steps.
            if (final == 0 && termProvider != null)
            {
                // With a term provider, display names settle ties and the plain names are never
                // compared.
                return String.Compare(termProvider.GetDisplayName(dim1), termProvider.GetDisplayName(dim2), ignoreCase);
            }

            if (final == 0)
            {
                final = String.Compare(dim1.Name, dim2.Name, ignoreCase);
            }

            return final;
        }

        private static int CompareTo(DimensionAttribute attr1, DimensionAttribute attr2, IMetaTermProvider termProvider, bool ignoreCase)
        {
            int final = attr1.AttributeType.CompareTo(attr2.AttributeType);

            // When final is zero the two attribute types are equal, so checking only attr1's type
            // for PrimaryKey covers both items.
            if (final == 0)
            {
                // Primary keys always compare by sequence number; other attributes only when both
                // the dimension and the model enable it.
                if (attr1.AttributeType == DimensionAttributeType.PrimaryKey
                    || (attr1.MetaDimension.UseSequenceNumber && attr1.Model.UseSequenceNumber))
                {
                    final = CompareSequenceNumber(attr1, attr2);
                }
            }

            if (final == 0 && termProvider != null)
            {
                return String.Compare(termProvider.GetDisplayName(attr1), termProvider.GetDisplayName(attr2), ignoreCase);
            }

            if (final == 0)
            {
                final = String.Compare(attr1.Name, attr2.Name, ignoreCase);
            }

            return final;
        }

        private static int CompareTo(MetaBase meta1, MetaBase meta2, IMetaTermProvider termProvider, bool ignoreCase)
        {
            // Unlike the dimension and attribute comparers, this one always compares sequence
            // numbers first. Two unnumbered items, both zero, tie here and fall through to the
            // name comparison.
            int final = CompareSequenceNumber(meta1, meta2);
            if (final == 0 && termProvider != null)
            {
                return String.Compare(termProvider.GetDisplayName(meta1), termProvider.GetDisplayName(meta2), ignoreCase);
            }

            if (final == 0)
            {
                final = String.Compare(meta1.Name, meta2.Name, ignoreCase);
            }

            return final;
        }

        /// <summary>
        /// Zero means unnumbered and sorts before any numbered item: 0 before 5, 3 before 5.
        /// </summary>
        private static int CompareSequenceNumber(MetaBase meta1, MetaBase meta2)
        {
            // Two zero values skip both branches, and CompareTo returns 0, so the caller decides
            // by name. For example, 0 against 0 ties, 7 against 2 gives a positive result, and 0
            // against 7 gives -1.
            if (meta1.SequenceNumber == 0 && meta2.SequenceNumber != 0)
            {
                return -1;
            }

            if (meta1.SequenceNumber != 0 && meta2.SequenceNumber == 0)
            {
                return 1;
            }

            return meta1.SequenceNumber.CompareTo(meta2.SequenceNumber);
        }
    }
}
