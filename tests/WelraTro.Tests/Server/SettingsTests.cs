/*
 * Tests the settings extension methods against an in-memory fake settings service. Typed values
 * and whole settings classes are stored, with classes written as XML under their full type name,
 * and system settings refuse writes. Autofac registration sources build settings objects from the
 * stored values, and the user-level source gets its user id from a delegate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Autofac;
using WelraTro.Autofac;
using WelraTro.Configuration;
using WelraTro.Net;
using WelraTro.Users;
using Xunit;

namespace WelraTro.Tests.Server
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsExtensionsStoreTypedValuesAndClassesAsXml()
        {
            var service = new FakeSettingsService();

            service.Set("Timeout", TimeSpan.FromMinutes(5), SettingScope.Customer);
            // Setting a class with no key stores it under typeof(SmtpSettings).FullName, as the
            // reads below show. The last scope used is recorded as "Tenant".
            service.Set(new SmtpSettings { Host = "mail", Port = 25 }, SettingScope.Tenant);

            Assert.Equal("Tenant", service.LastScope);
            Assert.Equal(TimeSpan.FromMinutes(5), service.GetValue<TimeSpan>("Timeout"));
            Assert.StartsWith("<?xml", service.GetValueByKey(typeof(SmtpSettings).FullName));
            Assert.Equal(25, service.GetValue<SmtpSettings>(typeof(SmtpSettings).FullName).Port);
            // A key that was never stored returns the supplied default, 42.
            Assert.Equal(42, service.GetValue("Missing", 42));
        }

        [Fact]
        public void SystemSettingsAreReadOnly()
        {
            var service = new FakeSettingsService();
            // Creates a system setting directly in the Master scope, outside the Set extension.
            service.Create(new Setting { Key = "Sys", Value = "1", IsSystemSetting = true }, "Master");

            // Set refuses a system key with NotSupportedException, and the stored value stays 1.
            Assert.Throws<NotSupportedException>(() => service.Set("Sys", 2, SettingScope.Master));
            Assert.Equal(1, service.GetValue<int>("Sys"));
        }

        [Fact]
        public void RegistrationSourcesBuildSettingsObjects()
        {
            var userId = Guid.NewGuid();
            var service = new FakeSettingsService();
            service.Set(new SmtpSettings { Host = "mail" }, SettingScope.Master);
            // Attaches a TypeConverterAttribute naming ComplexSettingTypeConverter to the type at
            // runtime, so conversions through TypeDescriptor use that converter.
            TypeDescriptor.AddAttributes(typeof(SaveUserNotificationSettings), new TypeConverterAttribute(typeof(ComplexSettingTypeConverter)));
            var saved = new SaveUserNotificationSettings { Settings = new List<SaveUserNotificationSetting> { new SaveUserNotificationSetting { Enabled = true } } };
            // Stores the user settings under this user id and the type's full name, which the user
            // registration source reads through the delegate below.
            service.Set(userId, typeof(SaveUserNotificationSettings).FullName, saved, SettingScope.Master);
            var builder = new ContainerBuilder();
            builder.RegisterInstance(service).As<ISettingsService>();
            builder.RegisterSource(new ComplexSettingsXRegistrationSource<IComplexSetting, ISettingsService>());
            builder.RegisterSource(new ComplexUserSettingsXRegistrationSource<IComplexUserSetting, ISettingsService>(() => userId));

            using (var container = builder.Build())
            {
                Assert.Equal("mail", container.Resolve<SmtpSettings>().Host);
                // UserNotificationSettings was never stored, so it resolves with an empty Settings
                // list.
                Assert.Empty(container.Resolve<UserNotificationSettings>().Settings);
                Assert.True(container.Resolve<SaveUserNotificationSettings>().Settings[0].Enabled);
            }
        }
    }
}
