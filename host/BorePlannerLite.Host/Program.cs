// The start on this machine: what a phone's platform project does (Forms start, service
// registration), then the text screen reading one command a line from standard input.
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace BorePlannerLite.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var session = Session.Start();
            Console.Write(session.Screen.Render() + "> ");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                Console.Write(session.Do(line) + "> ");
            return 0;
        }
    }

    /// One run of the app on the host: started as a phone would start it, then driven a command at a time.
    public sealed class Session
    {
        static UiLoop loop;
        static readonly PropertyInfo PlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled");
        public App App { get; private set; }
        public Screen Screen { get; } = new Screen();
        public int QuietMs { get; set; } = 300;
        Page shown;

        public static Session Start(string settingsPath = null, int quietMs = 300)
        {
            if (loop == null)
            {
                loop = HostForms.Init();
                Services.Register(settingsPath);
                App.BuildContainer();
            }
            var session = new Session { QuietMs = quietMs, App = new App() };
            session.App.SendStart();
            session.Settle();
            return session;
        }

        /// Runs one command and returns the screen after it.
        public string Do(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string said = "";
            if (words.Length > 0) loop.Enqueue(() => said = Run(words));
            Settle();
            return said + Screen.Render();
        }

        void Settle()
        {
            loop.RunUntilQuiet(QuietMs);
            var page = Screen.CurrentPage();
            if (page == shown) return;
            shown?.SendDisappearing();
            ShowChain();
            var top = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            top.Layout(new Rectangle(0, 0, 400, 700));
            shown = page;
            loop.RunUntilQuiet(QuietMs);
        }

        // A platform sends Appearing to every page on the way from the window's page to the one shown.
        void ShowChain()
        {
            var main = App.MainPage;
            var modal = main.Navigation.ModalStack;
            for (Page page = modal.Count > 0 ? modal[modal.Count - 1] : main; page != null;)
            {
                // A page shown on a platform runs its alerts; here the text screen shows them.
                PlatformEnabled.SetValue(page, true);
                page.SendAppearing();
                page = page switch { NavigationPage n => n.CurrentPage, MasterDetailPage md => md.IsPresented ? md.Master : md.Detail, _ => null };
            }
        }

        string Run(string[] words)
        {
            if (words[0] == "tap" && words.Length > 2) words = new[] { words[0], words[1] + " " + words[2] };
            Screen.Render();
            Element target = words.Length > 1 ? Screen.Find(words[1]) : null;
            if (words.Length > 1 && target == null && words[0] != "answer") return $"no {words[1]} on this page\n";
            switch (words[0])
            {
                case "tap": Screen.Tap(target); break;
                case "type": Screen.Type(target, words.Length > 2 ? words[2] : ""); break;
                case "pick": Screen.Pick(target, words[2]); break;
                case "row": Screen.Select(target, int.Parse(words[2])); break;
                case "touch": Screen.Touch(target, words[2]); break;
                case "save": ((SkiaSharp.Views.Forms.SKCanvasView)target).SavePng(words[2]); return "saved " + words[2] + "\n";
                case "answer": return Screen.Answer(words.Length > 1 ? string.Join(" ", words.Skip(1)) : "OK") is string refused ? refused + "\n" : "";
                case "back": Screen.Back(); break;
                default: return "commands: tap X | type X text | pick X choice | row X n | touch X down|move|up x,y[ x,y] | save X file.png | answer text | back | quit  (X = #n, text or AutomationId)\n";
            }
            return "";
        }
    }
}
