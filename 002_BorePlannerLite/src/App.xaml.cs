/*
 * Routes Xamarin.Forms dependency lookups to an Autofac container, shows a loading page under a
 * white navigation bar, and on start turns on App Center analytics and crash reporting and
 * licenses the ArcGIS runtime. Services must be registered on the static builder and
 * BuildContainer called before any DependencyService resolve, because the resolver reads the
 * container field.
 */
using System;
using Autofac;
using BorePlannerLite.Services;
using BorePlannerLite.Views;
using Esri.ArcGISRuntime;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace BorePlannerLite
{
    public partial class App : Application
    {
        /// <summary>
        /// Stays null until BuildContainer runs, and the resolver lambda dereferences it on every
        /// lookup.
        /// </summary>
        private static IContainer container;
        public static readonly ContainerBuilder builder = new ContainerBuilder();
        public static readonly string EULA_VERSION = "1.0";
        public App()
        {
            InitializeComponent();

            global::Xamarin.Forms.Internals.DependencyResolver.ResolveUsing(type => container.IsRegistered(type) ? container.Resolve(type) : null);

            MainPage = new NavigationPage(new LoadingPage());
            var navigationPage = MainPage as NavigationPage;
            if (navigationPage != null)
            {
                navigationPage.BarBackgroundColor = global::Xamarin.Forms.Color.White;
                navigationPage.BarTextColor = global::Xamarin.Forms.Color.FromHex("#00703C");
            }
        }

        protected override void OnStart()
        {
            AppCenter.Start("ios=YOUR_IOS_APPCENTER_SECRET;" + "android=YOUR_ANDROID_APPCENTER_SECRET;", typeof(Analytics), typeof(Crashes));

            var configuration = DependencyService.Resolve<IConfiguration>();
            // A blank or whitespace key means the license call is skipped.
            if (!String.IsNullOrWhiteSpace(configuration.ESRI_PRODUCTION_LICENSE_KEY))
                ArcGISRuntimeEnvironment.SetLicense(configuration.ESRI_PRODUCTION_LICENSE_KEY);
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        public static void BuildContainer()
        {
            // Builds only once, so registrations added to the builder after the first call are
            // never seen.
            if (container == null)
                container = builder.Build();
        }
    }
}
