// Step 2 of the start: the app's services registered on App.builder, as a phone's platform
// project does, and the web-service stand-in brought up on the port the settings name.
using System;
using System.IO;
using Autofac;
using BorePlanner.WebServices;
using BorePlannerLite.Services;
using Galrinor.BoreAssist.Repository.BorePlanRepository;

namespace BorePlannerLite.Host
{
    public static class Services
    {
        public static WebServicesStandIn WebServices { get; private set; }

        public static void Register(string settingsPath = null)
        {
            // Without a path, settings.json is read from the app's base directory.
            var configuration = Configuration.Load(settingsPath ?? Path.Combine(AppContext.BaseDirectory, "settings.json"));
            // Registrations go onto App.builder before the container exists; Session.Start calls
            // App.BuildContainer right after this method.
            var builder = App.builder;
            builder.RegisterInstance(configuration).As<IConfiguration>();
            // One Client is shared by every resolve. The other types use Autofac's default, a new
            // instance per resolve.
            builder.RegisterType<Client>().As<IClient>().SingleInstance();
            builder.RegisterType<CreateAccountService>().As<ICreateAccountService>();
            builder.RegisterType<EulaService>().As<IEulaService>();
            builder.RegisterType<RigSettingsService>().As<IRigSettingsService>();
            builder.RegisterType<PersistedDataService>().As<IPersistedDataService>();
            builder.RegisterType<AppVersion>().As<IAppVersion>();
            builder.RegisterType<ProfileViewManagerFactory>().As<IProfileViewManagerFactory>();
            builder.RegisterType<WorksiteRepository>().As<IWorksiteRepository>();
            WebServices = new WebServicesStandIn(new Uri(configuration.OAUTH_CREATE_ACCOUNT).Port, configuration.APP_KEY);
            WebServices.Start();
        }
    }
}
