/*
 * Autofac module that registers the data access filter service and the company service per
 * lifetime scope, and adds a delete listener for companies once the container is built. The
 * listener runs inside the customer and tenant scopes given in the delete arguments. There it
 * removes data access filters for the company's code and system connection within a unit of work.
 */
using Autofac;
using WelraTro.Autofac;
using WelraTro.Customers;
using WelraTro.DataAccess;
using WelraTro.Events;
using WelraTro.Reporting.Security;
using WelraTro.Tenants;

namespace WelraTro.Reporting.Shared.Autofac
{
	public sealed class ReportingModule : ConfigurableModule
	{
		public override void Load(global::Autofac.ContainerBuilder builder)
		{
			builder.RegisterType<DataAccessFilterService>().As<IDataAccessFilterService>().InstancePerLifetimeScope();
			builder.RegisterType<CompanyService>().As<ICompanyService>().InstancePerLifetimeScope();
		}

		public override void Configure(IContainer container)
		{
			base.Configure(container);
			container.AddDeleteListener<Company>(!SoftDeleteConfigurations.DisableFilter, (args, arguments) =>
			{
				// Both ids are needed to open the scopes below; if either is missing, the listener
				// throws instead of removing filters.
				if (!arguments.TryGetValue("CustomerId", out var customerId) ||
					!arguments.TryGetValue("TenantId", out var tenantId))
				{
					throw new System.Exception(
						"CustomerId or TenantId not set, as expected.");
				}

				using (new CustomerScope((System.Guid) customerId))
				using (new TenantScope((System.Guid) tenantId))
				using (var uow = container.Resolve<IUnitOfWorkScopeFactory>().Create(UnitOfWorkScopeOption.JoinExisting))
				{
					container.Resolve<IDataAccessFilterService>().DeleteFilterByCompanyCode(args.CompanyCode, args.SystemConnectionName);
					uow.SaveChanges();
				}
			}, true);
		}
	}
}
