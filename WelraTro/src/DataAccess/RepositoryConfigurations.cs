/*
 * Wires repository behaviour to a dependency resolver that is set through Configure. Every other
 * member calls that resolver, so Configure must run first. AddCascadingDelete registers a listener
 * on the parent type's after-delete notification. When a parent is deleted,
 * ParentReferenceModifier rewrites the two-parameter predicate so it filters children only.
 * Matching children are then read from the child repository and deleted one by one.
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace WelraTro.DataAccess
{
    public class RepositoryConfigurations
    {
        #region DI

        private static Func<IComponentContext> _serviceResolver;

        public static void Configure(Func<IComponentContext> serviceResolver)
        {
            _serviceResolver = serviceResolver;
        }

        /// <summary>
        /// Resolves a fresh repository for T from the configured container on each call.
        /// </summary>
        private static IRepository<T> ResolveRepository<T>() where T : class
        {
            return _serviceResolver().Resolve<IRepository<T>>();
        }

        #endregion

        #region Cascade Delete

        /// <summary>
        /// Rewrites a lambda so that reads of the given instance's properties on the lambda's first
        /// parameter become constants holding that instance's current values.
        /// </summary>
        private class ParentReferenceModifier : ExpressionVisitor
        {
            private readonly object _instance;
            private readonly Type _type;
            /// <summary>
            /// Caches one constant per property name, so a property used twice in the predicate is
            /// read from the instance only once.
            /// </summary>
            private IDictionary<string, Expression> _replacements = new Dictionary<string, Expression>();
            private ParameterExpression _parentParameter;

            public ParentReferenceModifier(object instance)
            {
                _instance = instance;
                _type = _instance.GetType();
            }

            public Expression Modify(Expression expression)
            {
                // Records the lambda's first parameter, the parent, so VisitMember can tell parent
                // references from child references.
                _parentParameter = (expression as LambdaExpression)?.Parameters[0];
                return Visit(expression);
            }

            protected override Expression VisitMember(MemberExpression e)
            {
                // A member is replaced only if it is a property, its declaring type matches the
                // instance or a base of it, and it is accessed directly on the parent parameter.
                // Anything else is visited unchanged.
                if (!(e.Member is PropertyInfo prop))
                    return base.VisitMember(e);
                if (prop.DeclaringType != _type && !_type.IsSubclassOf(prop.ReflectedType))
                    return base.VisitMember(e);
                if (e.Expression != _parentParameter)
                    return base.VisitMember(e);

                if (_replacements.ContainsKey(prop.Name))
                    return _replacements[prop.Name];

                var value = prop.GetValue(_instance);
                // The constant takes the declared property type so operand types still match.
                var replacement = Expression.Constant(value, prop.PropertyType);
                _replacements[prop.Name] = replacement;

                return replacement;
            }
        }

        /// <summary>
        /// Registers, for the parent type, a delete listener that removes every TChild matching the
        /// predicate once it is bound to the deleted parent.
        /// </summary>
        public static void AddCascadingDelete<TParent, TChild>(Expression<Func<TParent, TChild, bool>> predicate) where TChild : class
        {
            AddDeleteEventListener<TParent>((deletedObject, args) =>
            {
                var visitor = new ParentReferenceModifier(deletedObject);
                var expression = visitor.Modify(predicate);

                // The rewritten body refers only to the child, so it is wrapped again with the
                // original child parameter. For example, (p, c) => c.ParentId == p.Id becomes c =>
                // c.ParentId == <the deleted parent's Id>.
                Expression<Func<TChild, bool>> childQueryDeleteExpression =
                    Expression.Lambda<Func<TChild, bool>>(((LambdaExpression)expression).Body, predicate.Parameters[1]);

                var childRepository = ResolveRepository<TChild>();
                // ToList runs the query to completion before any delete call, so the deletes do
                // not run while the result set is still being read.
                var deletedItems = childRepository.Read().Where(childQueryDeleteExpression).ToList();
                foreach (var deletedItem in deletedItems)
                {
                    childRepository.Delete(deletedItem);
                }
            });
        }

        #endregion

        #region Event Handling

        public static void AddDeleteEventListener<T>(Action<T, IDictionary<string, object>> callback)
        {
            // Unwraps the notification's Data before calling the callback, so listeners receive
            // the deleted entity itself.
            AddEventListener<Events.AfterDeleteNotification<T>>((obj, args) => callback(obj.Data, args));
        }

        internal static void AddEventListener<T>(Action<T, IDictionary<string, object>> callback)
        {
            // Adds the callback to the local notifier that the container resolves for this
            // notification type.
            _serviceResolver().Resolve<Events.ILocalNotifier<T>>().AddListener(callback);
        }

        #endregion
    }
}
