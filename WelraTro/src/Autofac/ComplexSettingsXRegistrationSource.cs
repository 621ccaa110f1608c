/*
 * Supplies Autofac registrations on demand for any typed service assignable to TSettingType. Each
 * instance is read from ISettingsService under the type's full name, and a new instance is made
 * when nothing is stored. RegistrationsFor closes the generic CreateRegistration over the
 * requested type by reflection, because the concrete settings type is only known when a service is
 * requested.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Autofac.Core.Activators.Delegate;
using Autofac.Core.Lifetime;
using Autofac.Core.Registration;
using WelraTro.Configuration;

namespace WelraTro.Autofac
{
	public class ComplexSettingsXRegistrationSource<TSettingType, TSettingsService> : IRegistrationSource
	{
		/// <summary>
		/// Open generic method looked up once. A requested type that is abstract, is an interface
		/// or has no parameterless constructor breaks the class and new() constraints, so
		/// MakeGenericMethod throws for it.
		/// </summary>
		private static readonly MethodInfo CreateRegistrationMethod = typeof (ComplexSettingsXRegistrationSource<TSettingType, TSettingsService>)
			.GetMethod(nameof(CreateRegistration), BindingFlags.NonPublic | BindingFlags.Static);

		public string Id = Guid.NewGuid().ToString();

		public bool IsAdapterForIndividualComponents => false;

		public IEnumerable<IComponentRegistration> RegistrationsFor(Service service, Func<Service, IEnumerable<ServiceRegistration>> registrationAccessor)
		{
			var ts = service as TypedService;
			if (ts != null && typeof(TSettingType).IsAssignableFrom(ts.ServiceType))
			{
				var method = CreateRegistrationMethod.MakeGenericMethod(ts.ServiceType);
				yield return (IComponentRegistration)method.Invoke(null, new object[] { service });
			}
		}

		private static IComponentRegistration CreateRegistration<TSettings>(Service service) where TSettings : class, TSettingType, new()
		{
			// Because of InstanceSharing.None the delegate runs on every resolve and yields a
			// fresh instance, whose disposal is tracked by the resolving lifetime scope.
			return new ComponentRegistration(
				Guid.NewGuid(),
				new DelegateActivator(typeof(TSettings), (componentContext, parameters) =>
				{
					var settingsService = componentContext.Resolve<ISettingsService>();
					var setting = settingsService.GetValue<TSettings>(typeof(TSettings).FullName);
					// A missing setting comes back as default(TSettings), which is null for a
					// class, so callers get a new TSettings instead of null.
					if (setting == null || Equals(setting, default(TSettings)))
					{
						setting = new TSettings();
					}

					return setting;
				}
				),
				new CurrentScopeLifetime(),
				InstanceSharing.None,
				InstanceOwnership.OwnedByLifetimeScope,
				new[] { service },
				new Dictionary<string, object>()
				);
		}
	}
}
