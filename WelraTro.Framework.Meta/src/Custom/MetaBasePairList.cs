using System;
using System.Collections.Generic;

namespace WelraTro.Framework.Meta.Custom
{
	/// <summary>
	/// A list of paired objects.
	/// </summary>
	/// <remarks>
	/// It can be used to compare 2 MetaBaseList's.
	/// </remarks>
	public class MetaBasePairList : List<MetaBasePair>
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public MetaBasePairList()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="A">For reference.</param>
		/// <param name="B">For reference.</param>
		public MetaBasePairList(MetaModel A, MetaModel B)
		{
			ModelA = A;
			ModelB = B;

			// Both lists are sorted by TermRef so the loop below can pair them in one merge pass;
			// unsorted input would produce spurious only-A and only-B pairs.
			MetaBaseList listA = A.GetAllMetaObjects(false, true, false);
			listA.SortByTermRef();
			IEnumerator<MetaBase> enumA = listA.GetEnumerator(); bool eofA = !enumA.MoveNext();

			MetaBaseList listB = B.GetAllMetaObjects(false, true, false);
			listB.SortByTermRef();
			IEnumerator<MetaBase> enumB = listB.GetEnumerator(); bool eofB = !enumB.MoveNext();

			// Sorted merge: equal keys make one pair, and the smaller key has no match on the
			// other side. Example: A = {a, c}, B = {b, c} gives (a,-), (-,b), (c,c).
			while (!eofA && !eofB)
			{
				// Each side is assumed to hold unique TermRefs; a key repeated on one side pairs
				// only once and the extra copies come out as one-sided pairs.
				int comp = MetaBase.CompareTermRef(enumA.Current, enumB.Current);
				if (comp == 0)
				{
					Add(enumA.Current, enumB.Current);
					eofA = !enumA.MoveNext(); eofB = !enumB.MoveNext();
				}
				else if (comp < 0)
				{
					Add(enumA.Current, null);
					eofA = !enumA.MoveNext();
				}
				else if (comp > 0)
				{
					Add(null, enumB.Current);
					eofB = !enumB.MoveNext();
				}
			}
			// Whatever is left on one side after the other runs out has no partner.
			while (!eofA)
			{
				Add(enumA.Current, null);
				eofA = !enumA.MoveNext();
			}
			while (!eofB)
			{
				Add(null, enumB.Current);
				eofB = !enumB.MoveNext();
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="A">For reference.</param>
		/// <param name="B">For reference.</param>
		/// <param name="list">List to construct the list from.</param>
		public MetaBasePairList(MetaModel A, MetaModel B, List<MetaBasePair> list)
			: base(list)
		{
			ModelA = A;
			ModelB = B;
		}

		/// <summary>
		/// Adds a pair.
		/// </summary>
		/// <param name="mbA">Object of model A.</param>
		/// <param name="mbB">Object of model B.</param>
		/// <returns>The added pair.</returns>
		public MetaBasePair Add(MetaBase mbA, MetaBase mbB)
		{
			var rc = new MetaBasePair(mbA, mbB);
			base.Add(rc);
			return rc;
		}

		/// <summary>
		/// Filters the pairs in this list.
		/// </summary>
		/// <param name="onlyA_or_onlyB_or_AneB">If true, the results include those (A or B) objects that do not appear (or not equal) in the other model.</param>
		/// <param name="customizedA_or_customizedB">If true, the results include those (A or B) objects that are customized.</param>
		/// <returns>New paired object list with those objects that match the passed filter flags.</returns>
		public MetaBasePairList Filter(bool onlyA_or_onlyB_or_AneB, bool customizedA_or_customizedB)
		{
			// A pair passes if it matches either enabled flag group; with both flags false the
			// result is empty.
			var rc = FindAll(
				delegate (MetaBasePair pair)
				{
					return (onlyA_or_onlyB_or_AneB && (pair.OnlyInA || pair.OnlyInB || pair.PropertiesNotEqual))
						|| (customizedA_or_customizedB && (pair.CustomizedA || pair.CustomizedB));
				}
				);
			// The models are carried over so filtered lists still know their source models.
			return new MetaBasePairList(ModelA, ModelB, rc);
		}

		/// <summary>
		/// Gets the objects from model A that do not occur in model B.
		/// </summary>
		/// <returns>MetaBaseList</returns>
		public MetaBasePairList GetOnlyAPairs()
		{
			var list = new List<MetaBasePair>();
			foreach (var pair in this)
			{
				if (pair.MetaBaseA != null && pair.MetaBaseB == null)
				{
					list.Add(pair);
				}
			}
			return new MetaBasePairList(ModelA, ModelB, list);
		}

		/// <summary>
		/// Gets the objects from model A that do not occur in model B.
		/// </summary>
		/// <returns>MetaBaseList</returns>
		public MetaBaseList GetOnlyAObjects()
		{
			var baseList = new MetaBaseList();
			foreach (var pair in this)
			{
				if (pair.MetaBaseA != null && pair.MetaBaseB == null)
				{
					baseList.Add(pair.MetaBaseA);
				}
			}
			return baseList;
		}

		/// <summary>
		/// Gets the objects from model B that do not occur in model A.
		/// </summary>
		/// <returns>MetaBaseList</returns>
		public MetaBasePairList GetOnlyBPairs()
		{
			var list = new List<MetaBasePair>();
			foreach (var pair in this)
			{
				if (pair.MetaBaseA == null && pair.MetaBaseB != null)
				{
					list.Add(pair);
				}
			}
			return new MetaBasePairList(ModelA, ModelB, list);
		}

		/// <summary>
		/// Gets the objects from model B that do not occur in model A.
		/// </summary>
		/// <returns>MetaBaseList</returns>
		public MetaBaseList GetOnlyBObjects()
		{
			MetaBaseList baseList = new MetaBaseList();
			foreach (MetaBasePair pair in this)
			{
				if (pair.MetaBaseA == null && pair.MetaBaseB != null)
				{
					baseList.Add(pair.MetaBaseB);
				}
			}
			return baseList;
		}

        /// <summary>
        /// Gets the objects from BOTH models, but that are not exactly equal.
        /// </summary>
        /// <returns>New paired object list with those objects that are not equal.</returns>
        public MetaBasePairList GetDiffPairs()
		{
			var list = new List<MetaBasePair>();
			foreach (var pair in this)
			{
				if (pair.PropertiesNotEqual)
				{
					list.Add(pair);
				}
			}
			return new MetaBasePairList(ModelA, ModelB, list);
		}

		/// <summary>
		/// Gets the pairs to use on the side of model A. (Only those that have a difference to model B.)
		/// </summary>
		/// <returns>MetaBasePairList</returns>
		public MetaBasePairList GetUseAPairs()
		{
			// Collects into a MetaBasePairList and then copies it into a new one; the models are
			// set either way.
			var rc = new MetaBasePairList();
			rc.ModelA = this.ModelA;
			rc.ModelB = this.ModelB;
			foreach (var pair in this)
			{
				// A pair with no A object is never returned here, even if AToResult was set by
				// hand.
				if (pair.MetaBaseA != null && pair.AToResult)
				{
					rc.Add(pair);
				}
			}
			return new MetaBasePairList(ModelA, ModelB, rc);
		}
		/// <summary>
		/// Gets the pairs to use on the side of model B. (Only those that have a difference to model A.)
		/// </summary>
		/// <returns>MetaBasePairList</returns>
		public MetaBasePairList GetUseBPairs()
		{
			var list = new List<MetaBasePair>();
			foreach (var pair in this)
			{
				if (pair.MetaBaseB != null && pair.BToResult)
				{
					list.Add(pair);
				}
			}
			return new MetaBasePairList(ModelA, ModelB, list);
		}

		/// <summary>
		/// Gets only those items that correspond to the passed type.
		/// </summary>
		/// <param name="t">Type to filter by.</param>
		/// <returns>New paired object list with those objects that are of the given type.</returns>
		public MetaBasePairList GetSpecificType(Type t)
		{
			var list = new List<MetaBasePair>();
			foreach (MetaBasePair pair in this)
			{
				// Matches the runtime type exactly; subclasses of t are not included. A pair
				// matches if either side has the type.
				if (pair.MetaBaseA != null && pair.MetaBaseA.GetType() == t || pair.MetaBaseB != null && pair.MetaBaseB.GetType() == t)
				{
					list.Add(pair);
				}
			}
			return new MetaBasePairList(ModelA, ModelB, list);
		}

		/// <summary>
		/// Gets only those items that correspond to the passed display-type.
		/// </summary>
		/// <param name="dtype">Type to filter by.</param>
		/// <returns>New paired object list with those objects that are of the given type.</returns>
		public MetaBasePairList GetSpecificType(DisplayType dtype)
		{
			var list = new List<MetaBasePair>();
			foreach (MetaBasePair pair in this)
			{
				if (pair.MetaBaseA != null && pair.MetaBaseA.DisplayType == dtype || pair.MetaBaseB != null && pair.MetaBaseB.DisplayType == dtype)
				{
					list.Add(pair);
				}
			}
			return new MetaBasePairList(ModelA, ModelB, list);
		}

		/// <summary>
		/// Model A.
		/// </summary>
		public MetaModel ModelA { get; private set; }

		/// <summary>
		/// Model B.
		/// </summary>
		public MetaModel ModelB { get; private set; }
	}
}
