/*
 * Code-behind for the notice that the terms must be accepted; its OK handler dismisses the notice.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Views
{
    public partial class EulaRejectionModal : ContentPage
    {
        public EulaRejectionModal()
        {
            InitializeComponent();
        }

        void OnMessageAcknowledged(object sender, EventArgs e)
        {
            // The pop is not awaited, so the handler returns before the page is dismissed.
            Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
