/*
 * Forwards taps on the edit and delete image buttons declared in the XAML to two assignable
 * handler properties, passing on the original sender and arguments.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BorePlannerLite.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditWheel : Grid
    {
        /// <summary>
        /// Assigning replaces any earlier handler, because these are plain properties rather than
        /// events.
        /// </summary>
        public EventHandler EditButtonClicked { get; set; }

        public EventHandler DeleteButtonClicked { get; set; }

        public EditWheel()
        {
            InitializeComponent();
        }


        private void OnEditButtonClicked(object sender, EventArgs args)
        {
            // With no handler assigned, a tap does nothing.
            EditButtonClicked?.Invoke(sender, args);
        }

        private void OnDeleteButtonClicked(object sender, EventArgs args)
        {
            DeleteButtonClicked?.Invoke(sender, args);
        }
    }

    
}
