// The start on this machine: what a phone's platform project does (Forms start, service
// registration), then the text screen reading one command a line from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace BorePlannerLite.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var loop = HostForms.Init();
            Services.Register();
            App.BuildContainer();
            var app = new App();
            app.SendStart();
            var screen = new Screen();
            Page shown = null;
            string line = "";
            do
            {
                var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0 && words[0] == "quit") break;
                if (words.Length > 0) loop.Enqueue(() => Console.Write(Run(screen, words)));
                loop.RunUntilQuiet();
                var page = Screen.CurrentPage();
                if (page != shown) { shown?.SendDisappearing(); ShowChain(app); shown = page; loop.RunUntilQuiet(); }
                Console.WriteLine(screen.Render());
                Console.Write("> ");
            } while ((line = Console.ReadLine()) != null);
            return 0;
        }

        // A platform sends Appearing to every page on the way from the window's page to the one shown.
        static void ShowChain(Application app)
        {
            var main = app.MainPage;
            var modal = main.Navigation.ModalStack;
            for (Page page = modal.Count > 0 ? modal[modal.Count - 1] : main; page != null;)
            {
                page.SendAppearing();
                page = page switch { NavigationPage n => n.CurrentPage, MasterDetailPage md => md.IsPresented ? md.Master : md.Detail, _ => null };
            }
        }

        static string Run(Screen screen, string[] words)
        {
            if (words[0] == "tap" && words.Length > 2) words = new[] { words[0], words[1] + " " + words[2] };
            Element target = words.Length > 1 ? screen.Find(words[1]) : null;
            if (words.Length > 1 && target == null && words[0] != "answer") return $"no {words[1]} on this page\n";
            switch (words[0])
            {
                case "tap": Screen.Tap(target); break;
                case "type": Screen.Type(target, words.Length > 2 ? words[2] : ""); break;
                case "pick": Screen.Pick(target, words[2]); break;
                case "row": Screen.Select(target, int.Parse(words[2])); break;
                case "answer": return screen.Answer(words.Length > 1 ? string.Join(" ", words.Skip(1)) : "OK") + "\n";
                case "touch": Screen.Touch(target, words[2]); break;
                case "save": ((SkiaSharp.Views.Forms.SKCanvasView)target).SavePng(words[2]); return "saved " + words[2] + "\n";
                case "back": Screen.Back(); break;
                default: return "commands: tap X | type X text | pick X choice | row X n | touch X down|move|up x,y[ x,y] | save X file.png | answer text | back | quit  (X = #n, text or AutomationId)\n";
            }
            return "";
        }
    }
}
