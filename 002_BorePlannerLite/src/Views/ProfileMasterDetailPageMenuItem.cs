using Xamarin.Essentials;
using Xamarin.Forms;

namespace BorePlannerLite.Views
{
    /// <summary>
    /// Menu item wrapper
    /// </summary>
    public class ProfileMasterDetailPageMenuItem
    {
        /// <summary>
        /// Gets or sets id of menu item
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets name to list in menu view
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets TargetType if any
        /// </summary>
        public System.Type TargetType { get; set; }

        /// <summary>
        /// Gets color of menu item
        /// </summary>
        public Color Color { get; private set; }

        /// <summary>
        /// Initializes a new instance of <see cref="ProfileMasterDetailPageMenuItem"/> on the given platform
        /// </summary>
        /// <param name="platform">The device platform</param>
        public ProfileMasterDetailPageMenuItem(DevicePlatform platform)
        {
            // Android menu items are drawn gray; every other platform takes the default color. The
            // platform is passed in rather than read from DeviceInfo, and the color can only be
            // set here.
            Color = platform == DevicePlatform.Android ? Color.Gray : Color.Default;
        }
    }
}
