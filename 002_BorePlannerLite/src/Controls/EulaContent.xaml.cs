/*
 * Code-behind that loads the paired XAML, a stack of word-wrapped licence text labels.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EulaContent : ContentView
    {
        public EulaContent()
        {
            // Builds the XAML-declared labels; the named label fields stay null until this runs.
            InitializeComponent();
        }
    }
}
