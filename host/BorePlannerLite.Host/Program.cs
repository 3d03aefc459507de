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

        void Settle()
        {
            loop.RunUntilQuiet(QuietMs);
            var top = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            var now = LayOut(top);
            loop.RunUntilQuiet(QuietMs); // the re-layouts Forms queued
            if (now.SequenceEqual(chain)) return;
            // Pages covered or left disappear; every page from the window's down to the shown one appears.
            foreach (var page in chain.Except(now)) page.SendDisappearing();
            foreach (var page in now) page.SendAppearing();
            chain = now;
            loop.RunUntilQuiet(QuietMs);
            LayOut(top);
            loop.RunUntilQuiet(QuietMs);
        }

        // A renderer enables what it shows (alerts run, layouts lay out) and gives a master-detail
        // page the window as the bounds of both its parts.
        static List<Page> LayOut(Page top)
        {
            foreach (var element in new Element[] { top }.Concat(Screen.Descendants(top)).OfType<VisualElement>())
                PlatformEnabled.SetValue(element, true);
            var now = Chain(top);
            foreach (IMasterDetailPageController md in now.OfType<MasterDetailPage>())
                md.MasterBounds = md.DetailBounds = Window;
            top.Layout(Window);
            return now;
        }

        static List<Page> Chain(Page top)
        {
            var chain = new List<Page>();
            for (var page = top; page != null; page = page switch { NavigationPage n => n.CurrentPage, MasterDetailPage md => md.IsPresented ? md.Master : md.Detail, _ => null })
                chain.Add(page);
            return chain;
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
