// Stand-in for the Xamarin.Essentials package: Browser and Email. This machine has no
// browser or mail app to hand over to, so each call prints to standard output what would open.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => Open.Print("browser", uri);
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message) =>
            Open.Print("e-mail", "to " + string.Join(", ", message?.To ?? new List<string>())
                + "; subject: " + message?.Subject + "; body: " + message?.Body);
    }

    static class Open
    {
        public static Task Print(string what, string target)
        {
            Console.WriteLine("[" + what + "] " + target);
            return Task.CompletedTask;
        }
    }
}
