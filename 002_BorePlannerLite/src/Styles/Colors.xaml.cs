/*
 * Resource dictionary whose entries are defined in its XAML, compiled at build time and loaded
 * when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Colors : ResourceDictionary
    {
        public Colors()
        {
            InitializeComponent();
        }
    }
}
