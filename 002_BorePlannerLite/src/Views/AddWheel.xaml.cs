/*
 * A transparent three-by-two grid holds three floating image buttons, and their Clicked handlers
 * pass each tap, with its sender and args, to the matching public EventHandler that a host page
 * assigns.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddWheel : Grid
    {

        /// <summary>
        /// These are null until assigned, and the forwarding methods use ?. so a tap then does
        /// nothing.
        /// </summary>
        public EventHandler AddUtilityButtonClicked { get; set; }
        public EventHandler AddTargetButtonClicked { get; set; }
        public EventHandler AddTopographyButtonClicked { get; set; }

        public AddWheel()
        {
            this.InitializeComponent();
        }

        private void OnAddUtilityButtonClicked(Object sender, EventArgs args) { AddUtilityButtonClicked?.Invoke(sender, args); }

        private void OnAddTargetButtonClicked(Object sender, EventArgs args) { AddTargetButtonClicked?.Invoke(sender, args); }

        private void OnAddTopographyButtonClicked(Object sender, EventArgs args) { AddTopographyButtonClicked?.Invoke(sender, args); }
    }
}
