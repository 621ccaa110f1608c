/*
 * Supplies Autofac registrations on demand for typed services assignable to TSettingType, loading
 * a per-user instance from ISettingsService under the type's full name. The user id comes from the
 * callback given to the constructor. That callback is passed into the reflection-closed
 * CreateRegistration and called on every resolve, not once at registration.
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
	public class ComplexUserSettingsXRegistrationSource<TSettingType, TSettingsService> : IRegistrationSource
	{
		private static readonly MethodInfo CreateRegistrationMethod = typeof (ComplexUserSettingsXRegistrationSource<TSettingType, TSettingsService>)
			.GetMethod(nameof(CreateRegistration), BindingFlags.NonPublic | BindingFlags.Static);

		public string Id = Guid.NewGuid().ToString();

		/// <summary>
		/// Invoked at each activation, so the user id reflects the moment of resolution rather than
		/// the moment of registration.
		/// </summary>
		private readonly Func<Guid> _resolveUserId;

		public ComplexUserSettingsXRegistrationSource(Func<Guid> resolveUserId)
		{
			_resolveUserId = resolveUserId;
		}

		public bool IsAdapterForIndividualComponents => false;

		public IEnumerable<IComponentRegistration> RegistrationsFor(Service service, Func<Service, IEnumerable<ServiceRegistration>> registrationAccessor)
		{
			var ts = service as TypedService;
 			// Services that are not TypedService instances, such as keyed ones, yield no
 			// registration here, which leaves them to other sources.
 			if (ts != null && typeof(TSettingType).IsAssignableFrom(ts.ServiceType))
			{
				var method = CreateRegistrationMethod.MakeGenericMethod(ts.ServiceType);
				yield return (IComponentRegistration)method.Invoke(null, new object[] { service, _resolveUserId });
			}
		}

		private static IComponentRegistration CreateRegistration<TSettings>(Service service, Func<Guid> userIdCallback) where TSettings : class, TSettingType, new()
		{
			return new ComponentRegistration(
				Guid.NewGuid(),
				new DelegateActivator(typeof (TSettings), (componentContext, parameters) =>
				{
					// The callback runs before ISettingsService is resolved, so an exception from
					// it stops the activation.
					var userId = userIdCallback();

					var settingsService = componentContext.Resolve<ISettingsService>();
					var setting = settingsService.GetUserValue<TSettings>(userId, typeof(TSettings).FullName);
					// A missing user setting yields a new TSettings, so resolution never returns
					// null.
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
