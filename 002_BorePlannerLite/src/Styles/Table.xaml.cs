/*
 * Resource dictionary built from its compiled XAML, which InitializeComponent loads into it on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Table : ResourceDictionary
    {
        public Table()
        {
            InitializeComponent();
        }
    }
}
