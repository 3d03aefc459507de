// The start on this machine: what a phone's platform project does (Forms start, service
// registration), then the text screen reading one command a line from standard input.
using System;
using System.Collections.Generic;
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
        static readonly Rectangle Window = new Rectangle(0, 0, 400, 700);
        List<Page> chain = new List<Page>();

        public static Session Start(string settingsPath = null, int quietMs = 300)
        {
            if (loop == null)
            {
                loop = HostForms.Init();
                Services.Register(settingsPath);
                App.BuildContainer();
            }
            loop.Attach();
            var session = new Session { QuietMs = quietMs, App = new App() };
            Xamarin.Auth.Presenters.OAuthLoginPresenter.Closed = session.Uncover;
            session.App.SendStart();
            session.Settle();
            return session;
        }

        /// Runs one command and returns the screen after it.
        public string Do(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string said = "";
            loop.Attach();
            if (words.Length > 0) loop.Enqueue(() => said = Run(words));
            Settle();
            return said + Screen.Render();
        }

        /// Runs the loop until the shown page chain no longer changes: pages covered or left disappear;
        /// every page from the window's down to the shown one appears.
        void Settle()
        {
            loop.RunUntilQuiet(QuietMs);
            for (var now = LayOut(); !now.SequenceEqual(chain); now = LayOut())
            {
                foreach (var page in chain.Except(now)) page.SendDisappearing();
                foreach (var page in now) page.SendAppearing();
                chain = now;
                loop.RunUntilQuiet(QuietMs);
            }
        }

        /// The sign-in page covered the shown pages and has closed: they appear again, as on a phone.
        void Uncover()
        {
            foreach (var page in chain) page.SendDisappearing();
            chain = new List<Page>();
        }

        // A renderer enables what it shows (alerts run, layouts lay out) and gives a master-detail
        // page the window as the bounds of both its parts; then the re-layouts Forms queued run.
        List<Page> LayOut()
        {
            var now = Screen.Chain();
            foreach (var element in new Element[] { now[0] }.Concat(Screen.Descendants(now[0])).OfType<VisualElement>())
                PlatformEnabled.SetValue(element, true);
            foreach (IMasterDetailPageController md in now.OfType<MasterDetailPage>())
                md.MasterBounds = md.DetailBounds = Window;
            now[0].Layout(Window);
            loop.RunUntilQuiet(QuietMs);
            return now;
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
                case "type": return Screen.Type(target, words.Length > 2 ? words[2] : "");
                case "pick": return Screen.Pick(target, words[2]);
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
