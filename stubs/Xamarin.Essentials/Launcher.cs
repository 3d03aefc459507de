// Stand-in for the Xamarin.Essentials package: Launcher, Browser and Email. This machine has no
// browser or mail app to hand over to, so each call prints to standard output what would open.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri) => Open.Print("open", uri);

        public static Task OpenAsync(Uri uri) => Open.Print("open", uri?.ToString());
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => Open.Print("browser", uri);

        public static Task OpenAsync(Uri uri) => Open.Print("browser", uri?.ToString());

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => Open.Print("browser", uri);

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode) => Open.Print("browser", uri?.ToString());
    }

    public class EmailMessage
    {
        public EmailMessage()
        {
        }

        public EmailMessage(string subject, string body, params string[] to)
        {
            Subject = subject;
            Body = body;
            To = new List<string>(to ?? new string[0]);
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync() => ComposeAsync(new EmailMessage());

        public static Task ComposeAsync(string subject, string body, params string[] to) =>
            ComposeAsync(new EmailMessage(subject, body, to));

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
