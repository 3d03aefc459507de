// The start's stand-in for a phone platform: Xamarin.Forms platform services, system resources and
// the one UI loop that main-thread calls and async continuations run on.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BorePlannerLite.Host
{
    /// <summary>
    /// A SynchronizationContext that runs work only while some caller pumps it with RunUntilQuiet.
    /// Until then, posted actions, timer ticks and await continuations wait in the queue.
    /// </summary>
    public sealed class UiLoop : SynchronizationContext
    {
        /// <summary>
        /// The queue has no bound. Post, BeginInvokeOnMainThread, StartTimer and the ticker all add
        /// to it.
        /// </summary>
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        public int ThreadId { get; private set; }

        /// Makes the calling thread the UI thread: main-thread calls and await continuations come here.
        public void Attach()
        {
            // Send and IsInvokeRequired compare against this id, so Attach must run before either
            // is used.
            ThreadId = Environment.CurrentManagedThreadId;
            // Installing this context on the calling thread makes awaits that start there resume
            // through Post, and so on the queue.
            SetSynchronizationContext(this);
        }

        /// <summary>
        /// Post only queues the callback and returns at once; the callback runs on the next pump.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            // On the loop thread the callback runs inline. From any other thread the caller blocks
            // until the loop runs the callback, which happens only while the loop thread is inside
            // RunUntilQuiet. The finally releases the caller even when the callback throws, but
            // the exception goes to Run's handler, not to the sender.
            if (Environment.CurrentManagedThreadId == ThreadId) d(state);
            else { var done = new ManualResetEventSlim(); Enqueue(() => { try { d(state); } finally { done.Set(); } }); done.Wait(); }
        }
        public void Enqueue(Action action) => queue.Add(action);

        /// Runs queued work until nothing new has come for the quiet time (async work on the loopback
        /// services and timers may post later).
        public void RunUntilQuiet(int quietMs = 300)
        {
            // TryTake returns false once quietMs passes with nothing queued. Each action that
            // queues more work starts the wait again. While the ticker is enabled, its posts every
            // 16 ms keep this loop from ever going quiet.
            while (queue.TryTake(out var action, quietMs)) { Run(action); }
        }

        void Run(Action action)
        {
            // A failing action is printed and dropped, so the loop goes on with the next one.
            try { action(); }
            catch (Exception e) { Console.WriteLine("! exception: " + e); }
        }
    }

    public sealed class HostPlatformServices : IPlatformServices
    {
        readonly UiLoop loop;
        public HostPlatformServices(UiLoop loop) { this.loop = loop; }

        /// <summary>
        /// This is true on every thread except the one last attached.
        /// </summary>
        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != loop.ThreadId;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => "Host";
        public void BeginInvokeOnMainThread(Action action) => loop.Enqueue(action);
        public Ticker CreateTicker() => new HostTicker(loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input)
        {
            using var md5 = MD5.Create();
            return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }
        public string GetMD5Hash(string input) => GetHash(input);
        /// <summary>
        /// These are fixed sizes. Any size not listed, such as Default or Medium, gives 14.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size switch { NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 20, NamedSize.Title => 24, NamedSize.Header => 28, _ => 14 };
        /// <summary>
        /// Every named colour comes back as Color.Default.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// No request is fetched: every stream comes back empty.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the host");
        public void OpenUriAction(Uri uri) => Console.WriteLine("(would open " + uri + ")");
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            // The timer variable is assigned before the first tick after the interval, so the
            // lambda can dispose it. Ticks are queued on the loop, and the timer stops only once a
            // queued callback has run and returned false.
            timer = new Timer(_ => loop.Enqueue(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
        }
        public void QuitApplication() => Environment.Exit(0);
        // No renderer measures text: a view asks for a fixed small size.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 20)));
    }

    sealed class HostTicker : Ticker
    {
        readonly UiLoop loop;
        Timer timer;
        public HostTicker(UiLoop loop) { this.loop = loop; }
        /// <summary>
        /// Every 16 ms a tick is queued, so SendSignals runs on the UI loop rather than on the
        /// timer's thread.
        /// </summary>
        protected override void EnableTimer() => timer = new Timer(_ => loop.Enqueue(() => SendSignals()), null, 16, 16);
        /// <summary>
        /// The null check covers DisableTimer coming before any EnableTimer.
        /// </summary>
        protected override void DisableTimer() => timer?.Dispose();
    }

    sealed class HostDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        /// <summary>
        /// This is the same 400 by 700 the session lays pages out in, so layouts and the reported
        /// screen size agree.
        /// </summary>
        public override Size ScaledScreenSize => new Size(400, 700);
        public override double ScalingFactor => 1;
    }

    public sealed class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            // Each of the six device style keys gets a Label style with no setters. Lookups of
            // these keys therefore find a style instead of nothing.
            foreach (var key in new[] { Device.Styles.BodyStyleKey, Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey,
                Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
                dictionary[key] = new Style(typeof(Label));
            return dictionary;
        }
    }

    public static class HostForms
    {
        /// Step 1 of the start: Forms with the stand-in platform services, on the host's UI loop.
        public static UiLoop Init()
        {
            var loop = new UiLoop();
            // Attach comes first so that ThreadId is set before Forms asks IsInvokeRequired.
            loop.Attach();
            Device.PlatformServices = new HostPlatformServices(loop);
            Device.Info = new HostDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
            return loop;
        }
    }
}
