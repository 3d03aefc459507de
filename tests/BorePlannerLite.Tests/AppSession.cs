using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BorePlannerLite.Host;
using BorePlannerLite.Views;
using Xamarin.Forms;
using Xamarin.Essentials;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BorePlannerLite.Tests
{
    /// Starts the app the way the host does, on a fresh data folder, with the web-service stand-in
    /// on a free loopback port.
    static class AppSession
    {
        static string settings;

        public static Session Start(bool freshData = true)
        {
            if (freshData)
                Environment.SetEnvironmentVariable(StandInSettings.DataFolderVariable, Path.Combine(Path.GetTempPath(), "bp-tests-" + Guid.NewGuid().ToString("N")));
            Environment.SetEnvironmentVariable(StandInSettings.NetworkAccessVariable, null);
            if (settings == null)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                settings = Path.Combine(Path.GetTempPath(), $"bp-settings-{port}.json");
                File.WriteAllText(settings, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")).Replace(":5180/", $":{port}/"));
            }
            return Session.Start(settings, 60);
        }

        /// Signs in, accepts the licence agreement and the disclaimer: the home page.
        public static Session Home()
        {
            var session = Start();
            session.Do("tap LOG IN");
            foreach (var step in new[] { "tap PersonalInformationConfirm", "tap AgeConfirmation", "tap PrivacyPolicy", "tap AcceptEula" })
                session.Do(step);
            Until<DisclaimerPage>(session);
            session.Do("tap AcceptDisclaimerButton");
            return session;
        }

        /// Lets answers from the loopback services arrive until the page of type T (or the text) shows, or 10 s pass.
        public static string Until<T>(Session session, string text = null) where T : Page
        {
            string screen = "";
            for (var end = DateTime.UtcNow.AddSeconds(10); !(text == null ? Screen.CurrentPage() is T : screen.Contains(text)) && DateTime.UtcNow < end;)
                screen = session.Do("");
            return screen;
        }

        public static string DataFile(string folder, string name) => Path.Combine(StandInSettings.DataFolder, folder, name);
    }
}
