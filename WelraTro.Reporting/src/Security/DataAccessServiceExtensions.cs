/*
 * Fetches a user's resolved filter groups for an integration, connection and company. It then
 * rewrites the condition of each filter whose attribute exists in the model and is not numeric.
 * The groups are returned with those edits applied in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.Framework.Meta;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Security
{
    public static class DataAccessServiceExtensions
    {
        public static IEnumerable<ExpressionInfoGroupCollection> GetValidatedFilters(this IDataAccessService service, Guid userId, string integrationName, string systemConnectionName, string company, MetaModel model)
        {
            // Materialized once so the loop edits the same filter objects that are returned.
            var list = service.GetResolvedFilters(userId, integrationName, systemConnectionName, company).ToArray();

            // Filters with no matching model attribute, or with a numeric one, keep their
            // condition unchanged.
            foreach (var fi in from groupList in list 
                               from gr in groupList 
                               from fi in gr.Filters 
                               select new {groupList, gr, fi} 
                               into c 
                               select new {c, attr = model.FindAttribute(c.fi.DimensionName, c.fi.Name)} 
                               into c 
                               where c.attr != null && !TypeUtils.IsNumeric(c.attr.DataType) 
                               select c.c.fi)
            {
                fi.Condition = RqlHelper.MakeCondition(fi.Condition, true);
            }

            return list;
        }

    }
}
