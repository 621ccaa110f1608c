/*
 * Joins up to three links into one composite link whose endpoints come from the first and last
 * link present. Each Reverse flag swaps that link's from and to dimensions. When a needed endpoint
 * dimension is null, an invalid-link exception is thrown instead of returning null.
 */
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace WelraTro.Framework.Meta.LinkAnalyzer
{
   [DebuggerDisplay("QueryNodeLink: {FromDimension?.Name} => {ToDimension?.Name}")]
   public class MultiLink : ILink
   {
      public Link Link1 { get; set; }
      public bool Link1Reverse { get; set; }

      public Link Link2 { get; set; }
      public bool Link2Reverse { get; set; }

      public Link Link3 { get; set; }
      public bool Link3Reverse { get; set; }

      public string FunctionDefinitionName { get; set; }
      public QueryNodeLinkChain LinkChain { get; set; }

      public bool IsUsed { get; set; }

      public MetaDimension FromDimension
      {
         get
         {
            // A reversed Link1 starts at its to-side, e.g. a reversed A=>B link starts at B.
            MetaDimension fromDimension =
               Link1Reverse ? Link1.ToDimension : Link1.FromDimension;

            if (fromDimension == null)
            {
               throw new CalsarixInvalidLinkException(Link1.Name, Link1.Formula);
            }
            return fromDimension;
         }
      }

      public MetaDimension ToDimension
      {
         get
         {
            // Uses the last link present, flipped by its own Reverse flag; when Link2 is null,
            // Link3 is ignored even if set.
            MetaDimension toDimension =
                  Link2 == null ?
                     Link1Reverse ? Link1.FromDimension : Link1.ToDimension :
                  Link3 == null ?
                     Link2Reverse ? Link2.FromDimension : Link2.ToDimension :
                     Link3Reverse ? Link3.FromDimension : Link3.ToDimension;

            if (toDimension == null)
            {
               // Reports Link1's name but the formula of the last link present.
               throw new CalsarixInvalidLinkException(Link1.Name, (Link3 ?? Link2 ?? Link1).Formula);
            }
            return toDimension;
         }
      }

      public IEnumerable<string> DimensionNames
      {
         get
         {
            // Ignores the Reverse flags and includes Link3 even when Link2 is null.
            List<string> dimensionNames = new List<string>
            {
               Link1.FromDimension.Name,
               Link1.ToDimension.Name
            };

            if (Link2 != null)
            {
               dimensionNames.Add(Link2.FromDimension.Name);
               dimensionNames.Add(Link2.ToDimension.Name);
            }

            if (Link3 != null)
            {
               dimensionNames.Add(Link3.FromDimension.Name);
               dimensionNames.Add(Link3.ToDimension.Name);
            }

            // For example, A=>B then B=>C yields A, B, C, because the shared B is dropped.
            return dimensionNames.Distinct();
         }
      }
   }
}
