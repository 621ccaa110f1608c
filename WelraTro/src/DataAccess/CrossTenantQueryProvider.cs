/*
 * Runs one LINQ query against every database registered for the entity type and merges the rows.
 * CrossTenantQuery is the queryable callers compose on. Its root expression is a constant pointing
 * at itself, and each operator added builds a new CrossTenantQuery that shares the same provider
 * and factory. On enumeration the provider loops over the connection strings. For each one it
 * swaps that root constant for a fresh queryable from the factory, runs the rewritten expression
 * inside a read-only unit of work for that connection, and appends the rows to one list. A scalar
 * operator first has its source sequence gathered this way, then runs in memory over the merged
 * rows.
 */
using WelraTro.Customers;
using WelraTro.DataAccess;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Transactions;

namespace WelraTro.DataAccess
{
    public class CrossTenantQuery<TData> : IOrderedQueryable<TData>
    {
        /// <summary>
        /// Called during execution, inside a database's unit of work, to get the queryable that the
        /// rewritten expression actually runs on.
        /// </summary>
        internal readonly Func<IQueryable> _queryableFactory;

        public CrossTenantQuery(Func<IQueryable> queryableFactory)
        {
            _queryableFactory = queryableFactory;
            Provider = new CrossTenantQueryProvider<TData>(_queryableFactory);
            // The root is a constant of this object's own type, which ReplaceConstantVisitor later
            // finds and replaces. Operators wrap it, e.g. Where(Constant(query), x => ...).
            Expression = Expression.Constant(this);
        }

        public CrossTenantQuery(Func<IQueryable> queryableFactory, IQueryProvider provider, Expression expression)
        {
            if (provider == null) throw new ArgumentNullException("provider");
            if (expression == null) throw new ArgumentNullException("expression");
            // Derived queries must still yield TData. A Where over CrossTenantQuery<Order> has
            // type IQueryable<Order> and passes, while a Select to string needs a
            // CrossTenantQuery<string>, which CreateQuery<TResult> builds.
            if (!typeof(IQueryable<TData>).IsAssignableFrom(expression.Type)) throw new ArgumentOutOfRangeException("expression");

            _queryableFactory = queryableFactory;
            Provider = provider;
            Expression = expression;
        }

        public IQueryProvider Provider { get; private set; }
        public Expression Expression { get; private set; }

        public IEnumerator<TData> GetEnumerator()
        {
            // Asks the provider for an IEnumerable<TData>, which sends execution down the
            // per-database loop rather than the scalar path.
            var items = Provider.Execute<IEnumerable<TData>>(Expression);
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public Type ElementType
        {
            get { return typeof(TData); }
        }
    }

    public class CrossTenantQueryProvider<T> : IQueryProvider
    {
        private readonly Func<IQueryable> _queryableFactory;

        public CrossTenantQueryProvider(Func<IQueryable> queryableFactory)
        {
            _queryableFactory = queryableFactory;
        }

        public IQueryable CreateQuery(Expression expression)
        {
            // Reads the element type from the expression's type, e.g. IQueryable<Order> gives
            // Order, and builds the matching CrossTenantQuery<> by reflection.
            var elementType = GetElementType(expression.Type);
            try
            {
                return (IQueryable)Activator.CreateInstance(typeof(CrossTenantQuery<>).MakeGenericType(elementType), new object[] { _queryableFactory, this, expression });
            }
            catch (TargetInvocationException tie)
            {
                // Reflection wraps constructor exceptions in TargetInvocationException. Rethrowing
                // the inner one lets callers see the ArgumentNullException or
                // ArgumentOutOfRangeException the constructor raised.
                throw tie.InnerException;
            }
        }

        public IQueryable<TResult> CreateQuery<TResult>(Expression expression)
        {
            return new CrossTenantQuery<TResult>(_queryableFactory, this, expression);
        }

        public object Execute(Expression expression)
        {
            // Goes straight to ExecuteCore with one queryable from the factory. It does not loop
            // over connection strings and does not open the filter scope.
            return ExecuteCore(expression, isEnumerable: false);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            // Made it so that regardless of the type of element to return, it ensures to return an IEnumerable result
            var isEnumerable = typeof(TResult).Name == "IEnumerable`1";

            // A scalar operator (Count, Any, First, ...) runs on the rows of every database combined.
            if (!isEnumerable && expression is MethodCallExpression call)
            {
                // For Count(Where(q, p)), Arguments[0] is Where(q, p) of type IQueryable<Order>,
                // so sequenceType becomes IEnumerable<Order>.
                var sequenceType = typeof(IEnumerable<>).MakeGenericType(GetElementType(call.Arguments[0].Type));
                // Re-enters this generic Execute with the source sequence alone, so the rows come
                // back through the per-database loop. Single matches because Execute<TResult> is
                // the class's only generic method named Execute.
                var rows = GetType().GetMethods().Single(m => m.Name == nameof(Execute) && m.IsGenericMethod).MakeGenericMethod(sequenceType).Invoke(this, new object[] { call.Arguments[0] });
                var combined = ((IEnumerable)rows).AsQueryable();
                // Rebuilds the call with the merged rows as its first argument and keeps the rest
                // (predicates, counts). Example: Count over 3 rows from one database plus 4 from
                // another returns 7.
                return combined.Provider.Execute<TResult>(call.Update(call.Object, new[] { combined.Expression }.Concat(call.Arguments.Skip(1))));
            }

            // Get all connection strings from the db config
            var allConnectionStringsResolver = DatabaseConfigurations.GetConfigurationForType<T>().AllConnectionStringsResolver;
            // T must be listed in a DatabaseConfiguration whose AllConnectionStringsResolver is
            // set; the resolver is called once per execution.
            var allConnectionStrings = allConnectionStringsResolver();

            // Create a list with the same type as the generic TResult
            var trueType = typeof(TResult).GetGenericArguments().First(); // The List inside the TResult
            // For TResult IEnumerable<Order> this is a List<Order>, which can later be cast to
            // TResult because it implements that interface.
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(trueType));

            // One TenantDisableFilterScope spans the whole loop and is disposed after the last
            // database.
            using (new TenantDisableFilterScope())
            {
                foreach (var connectionString in allConnectionStrings)
                {
                    // The rows are read inside this read-only scope for the connection string.
                    // That is why they are copied into the list before the scope is disposed.
                    using (var unitOfWorkScope = DatabaseConfigurations.UnitOfWorkScopeFactoryResolver().CreateReadOnly(UnitOfWorkScopeOption.JoinExisting, connectionString))
                    {
                        // Results are appended in database order; ordering, paging or counting
                        // inside the sequence apply per database, not across the combined list.
                        foreach (var item in (IEnumerable)(TResult)ExecuteCore(expression, isEnumerable))
                        {
                            // Items are added untyped through IList, so each must match the list's
                            // element type.
                            list.Add(item);
                        }
                    }
                }
            }

            return (TResult)list;
        }

        internal class ReplaceConstantVisitor : ExpressionVisitor
        {
            private IQueryable _source;
            private Type _constantTypeToReplace;

            internal ReplaceConstantVisitor(IQueryable source, Type constantTypeToReplace)
            {
                _source = source;
                _constantTypeToReplace = constantTypeToReplace;
            }

            protected override Expression VisitConstant(ConstantExpression c)
            {
                // Matches only the exact type CrossTenantQuery<T>; constants of any other type are
                // returned unchanged.
                if (c.Type == _constantTypeToReplace)
                {
                    // The new constant takes the runtime type of the factory's queryable, so that
                    // queryable's provider sees its own source.
                    return Expression.Constant(_source);
                }

                return c;
            }
        }

        internal object ExecuteCore(Expression expression, bool isEnumerable)
        {
            var actualQueryable = _queryableFactory();

            // Rewrites the tree so that its source is the factory's queryable rather than the
            // CrossTenantQuery.
            var expressionWithConstantsReplaced = new ReplaceConstantVisitor(actualQueryable, typeof(CrossTenantQuery<T>)).Visit(expression);

            object res;
            if (isEnumerable)
            {
                // For sequences this only builds the query; it runs when Execute enumerates it
                // inside the database's unit of work.
                res = actualQueryable.Provider.CreateQuery(expressionWithConstantsReplaced);
            }
            else
            {
                // Scalar results are computed here, immediately.
                res = actualQueryable.Provider.Execute(expressionWithConstantsReplaced);
            }

            return res;
        }

        internal Type GetElementType(Type type)
        {
            var ienum = FindIEnumerable(type);
            // A type with no IEnumerable<> comes back unchanged, e.g. Order gives Order.
            if (ienum == null) return type;
            return ienum.GetGenericArguments()[0];
        }

        private Type FindIEnumerable(Type type)
        {
            // Excluding string keeps it a scalar rather than a sequence of char.
            if (type == null || type == typeof(string))
                return null;

            if (type.IsArray)
                return typeof(IEnumerable<>).MakeGenericType(type.GetElementType());

            // Tries each generic argument as the element type, e.g. List<Order> tries
            // IEnumerable<Order> and finds it assignable.
            if (type.IsGenericType)
            {
                foreach (Type arg in type.GetGenericArguments())
                {
                    Type ienum = typeof(IEnumerable<>).MakeGenericType(arg);
                    if (ienum.IsAssignableFrom(type))
                    {
                        return ienum;
                    }
                }
            }

            // Otherwise searches the implemented interfaces recursively, then the base types, and
            // returns null when none is IEnumerable<>.
            Type[] interfaces = type.GetInterfaces();
            if (interfaces != null && interfaces.Length > 0)
            {
                foreach (Type iface in interfaces)
                {
                    Type ienum = FindIEnumerable(iface);
                    if (ienum != null) return ienum;
                }
            }

            if (type.BaseType != null && type.BaseType != typeof(object))
            {
                return FindIEnumerable(type.BaseType);
            }

            return null;
        }
    }
}
