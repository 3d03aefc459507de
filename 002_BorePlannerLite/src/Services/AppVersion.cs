namespace BorePlannerLite.Services
{
    /// <summary>
    /// The app's version: the version of the app assembly.
    /// </summary>
    public class AppVersion : IAppVersion
    {
        public string GetVersion()
        {
            return typeof(App).Assembly.GetName().Version.ToString();
        }
    }
}
