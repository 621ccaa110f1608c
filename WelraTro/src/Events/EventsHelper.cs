/*
 * Registers delete listeners on notifiers resolved from the Autofac container. Each overload picks
 * a notifier by topDown: true subscribes to AfterDeleteNotification, false to
 * BeforeDeleteNotification, for either a single entity or a collection. The listener unwraps Data
 * from the notification and passes it, with the notification's argument dictionary, to a callback
 * or to a handler resolved per notification. After-delete listeners run inside
 * ITransactionExecutor with Required and ReadCommitted unless an overload's flag turns that off,
 * while before-delete listeners run without it. The tenant-scope variants also set customer and
 * tenant scopes from the arguments and save a new unit of work.
 */
using Autofac;
using WelraTro.Customers;
using WelraTro.DataAccess;
using WelraTro.Tenants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

namespace WelraTro.Events
{
    public static class EventsHelper
    {
        /// <summary>
        /// Sets up a listener so that the code passed in as <paramref name="callback"/> is executed when a collection of
        /// deletes occurs.
        /// </summary>
        public static void AddDeleteListener<T>(this IContainer container, bool topDown, Action<IEnumerable<T>, IDictionary<string, object>> callback)
        {
            if (topDown)
            {
                // Collection notifier: a single call carries every entity that was deleted
                // together.
                var translator = container.Resolve<ILocalNotifier<IEnumerable<AfterDeleteNotification<T>>>>();
                translator.AddListener((args, arguments) =>
                {
                    // Resolved from the root container on each notification. The Required option,
                    // as in System.Transactions, joins an ambient transaction when one exists.
                    var transaction = container.Resolve<ITransactionExecutor>();
                    transaction.Execute(() =>
                    {
                        // ToArray materialises the data once, so the callback can enumerate it
                        // repeatedly without re-running the Select.
                        callback(args.Select(i => i.Data).ToArray(), arguments);
                    }, TransactionScopeOption.Required, IsolationLevel.ReadCommitted);
                });
            }
            else
            {
                var translator = container.Resolve<ILocalNotifier<IEnumerable<BeforeDeleteNotification<T>>>>();
                translator.AddListener((args, arguments) =>
                {
                    // Before-delete callbacks run directly, in whatever context raised the
                    // notification.
                    callback(args.Select(i => i.Data).ToArray(), arguments);
                });
            }
        }

        /// <summary>
        /// Sets up a listener so that the Handle method of <typeparamref name="N"/> is executed when a single delete occurs.
        /// </summary>
        public static void AddDeleteListener<T, N>(this IContainer container, bool topDown, bool callDeleteHandlerInTransaction = true)
            where N : IDeleteHandler<T>
        {
            if (topDown)
            {
                var translator = container.Resolve<ILocalNotifier<AfterDeleteNotification<T>>>();
                // This notifier passes the listener a scope. The handler and the transaction
                // executor both come from it, so their lifetimes follow that notification's scope.
                translator.AddListener((args, arguments, scope) =>
                {
                    // The handler is resolved before the transaction starts, so only Handle runs
                    // inside it.
                    var deleteHandler = scope.Resolve<N>();
                    if (callDeleteHandlerInTransaction)
                    {
                        var transaction = scope.Resolve<ITransactionExecutor>();
                        transaction.Execute(() =>
                        {
                            deleteHandler.Handle(args.Data, arguments);
                        }, TransactionScopeOption.Required, IsolationLevel.ReadCommitted);
                    }
                    else
                    {
                        deleteHandler.Handle(args.Data, arguments);
                    }
                });
            }
            else
            {
                var translator = container.Resolve<ILocalNotifier<BeforeDeleteNotification<T>>>();
                translator.AddListener((args, arguments, scope) =>
                {
                    // Resolved and called per notification with no transaction wrapper.
                    scope.Resolve<N>().Handle(args.Data, arguments);
                });
            }
        }

        /// <summary>
        /// Sets up a listener so that the <paramref name="callback"/> function occurs when a single delete occurs.
        /// </summary>
        public static void AddDeleteListener<T>(this IContainer container, bool topDown, Action<T, IDictionary<string, object>> callback, bool runCallbackInTransaction = true)
        {
            if (topDown)
            {
                var translator = container.Resolve<ILocalNotifier<AfterDeleteNotification<T>>>();
                // This listener gets no scope argument, so the executor is resolved from the root
                // container, as in the collection overload.
                translator.AddListener((args, arguments) =>
                {
                    if (runCallbackInTransaction)
                    {
                        var transaction = container.Resolve<ITransactionExecutor>();
                        transaction.Execute(() =>
                        {
                            callback(args.Data, arguments);
                        }, TransactionScopeOption.Required, IsolationLevel.ReadCommitted);
                    }
                    else
                    {
                        callback(args.Data, arguments);
                    }
                });
            }
            else
            {
                var translator = container.Resolve<ILocalNotifier<BeforeDeleteNotification<T>>>();
                translator.AddListener((args, arguments) =>
                {
                    callback(args.Data, arguments);
                });
            }
        }

        /// <summary>
        /// Sets up a listener so that the code passed in as <paramref name="callback"/> is executed when a collection of
        /// deletes occurs.
        /// This version is called on the same transaction that did the delete.
        /// </summary>
        public static void AddTenantScopeDeleteListener<T>(this IContainer container, bool topDown, Action<IEnumerable<T>, IDictionary<string, object>> callback)
        {
            if (topDown)
            {
                var translator = container.Resolve<ILocalNotifier<IEnumerable<AfterDeleteNotification<T>>>>();
                translator.AddListener((args, arguments) =>
                {
                    var transaction = container.Resolve<ITransactionExecutor>();
                    transaction.Execute(() =>
                    {
                        // Both keys must be present and hold boxed Guid values. A missing key
                        // throws, and a value of another type fails the cast.
                        if (!arguments.TryGetValue("CustomerId", out var customerIdObj) || !arguments.TryGetValue("TenantId", out var tenantIdObj)) throw new Exception("CustomerId or TenantId not set, as expected.");
                        var customerId = (Guid)customerIdObj;
                        var tenantId = (Guid)tenantIdObj;
                        // Opens the customer scope, then the tenant scope, then the unit of work,
                        // and disposes them in reverse. ForceCreateNew gives the callback a unit
                        // of work of its own.
                        using (new CustomerScope(customerId))
                        using (new TenantScope(tenantId))
                        using (var unitOfWork = container.Resolve<IUnitOfWorkScopeFactory>().Create(UnitOfWorkScopeOption.ForceCreateNew))
                        {
                            callback(args.Select(i => i.Data).ToArray(), arguments);
                            // Changes are saved only when the callback returns normally; if it
                            // throws, SaveChanges is skipped and the unit of work is disposed
                            // unsaved.
                            unitOfWork.SaveChanges();
                        }
                    }, TransactionScopeOption.Required, IsolationLevel.ReadCommitted);
                });
            }
            else
            {
                var translator = container.Resolve<ILocalNotifier<IEnumerable<BeforeDeleteNotification<T>>>>();
                translator.AddListener((args, arguments) =>
                {
                    // Same argument checks and scopes as the after-delete branch, but with no
                    // transaction executor around them.
                    if (!arguments.TryGetValue("CustomerId", out var customerIdObj) || !arguments.TryGetValue("TenantId", out var tenantIdObj)) throw new Exception("CustomerId or TenantId not set, as expected.");
                    var customerId = (Guid)customerIdObj;
                    var tenantId = (Guid)tenantIdObj;
                    using (new CustomerScope(customerId))
                    using (new TenantScope(tenantId))
                    using (var unitOfWork = container.Resolve<IUnitOfWorkScopeFactory>().Create(UnitOfWorkScopeOption.ForceCreateNew))
                    {
                        callback(args.Select(i => i.Data).ToArray(), arguments);
                        unitOfWork.SaveChanges();
                    }
                });
            }
        }

        /// <summary>
        /// Sets up a listener so that the code passed in as <paramref name="callback"/> is executed when a delete
        /// occurs.
        /// This version simplifies calls to <see cref="AddTenantScopeDeleteListener{T}(IContainer, bool, Action{IEnumerable{T}, IDictionary{string, object}})"/>
        /// to only be called with a single delete.
        /// This version is called on the same transaction that did the delete.
        /// </summary>
        public static void AddTenantScopeDeleteListener<T>(this IContainer container, bool topDown, Action<T, IDictionary<string, object>> callback)
        {
            if (topDown)
            {
                var translator = container.Resolve<ILocalNotifier<AfterDeleteNotification<T>>>();
                translator.AddListener((args, arguments) =>
                {
                    var transaction = container.Resolve<ITransactionExecutor>();
                    transaction.Execute(() =>
                    {
                        // The single-entity form applies the same key checks, Guid casts and scope
                        // order as the collection form above.
                        if (!arguments.TryGetValue("CustomerId", out var customerIdObj) || !arguments.TryGetValue("TenantId", out var tenantIdObj)) throw new Exception("CustomerId or TenantId not set, as expected.");
                        var customerId = (Guid)customerIdObj;
                        var tenantId = (Guid)tenantIdObj;
                        using (new CustomerScope(customerId))
                        using (new TenantScope(tenantId))
                        using (var unitOfWork = container.Resolve<IUnitOfWorkScopeFactory>().Create(UnitOfWorkScopeOption.ForceCreateNew))
                        {
                            callback(args.Data, arguments);
                            unitOfWork.SaveChanges();
                        }
                    }, TransactionScopeOption.Required, IsolationLevel.ReadCommitted);
                });
            }
            else
            {
                var translator = container.Resolve<ILocalNotifier<BeforeDeleteNotification<T>>>();
                translator.AddListener((args, arguments) =>
                {
                    if (!arguments.TryGetValue("CustomerId", out var customerIdObj) || !arguments.TryGetValue("TenantId", out var tenantIdObj)) throw new Exception("CustomerId or TenantId not set, as expected.");
                    var customerId = (Guid)customerIdObj;
                    var tenantId = (Guid)tenantIdObj;
                    using (new CustomerScope(customerId))
                    using (new TenantScope(tenantId))
                    using (var unitOfWork = container.Resolve<IUnitOfWorkScopeFactory>().Create(UnitOfWorkScopeOption.ForceCreateNew))
                    {
                        // Receives the one deleted entity rather than an array; SaveChanges
                        // follows only if it returns.
                        callback(args.Data, arguments);
                        unitOfWork.SaveChanges();
                    }
                });
            }
        }
    }
}
