/*
 * Confirms deleting one saved plan as a modal page. YES deletes the file at the constructor's
 * path, raises the caller's handler with this page as sender, then closes the modal. NO only
 * closes it.
 */
using System;
using BorePlannerLite.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BorePlannerLite.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteBorePage : ContentPage
    {
        #region Fields

        private readonly string filePath;

        #endregion


        #region Events

        event EventHandler OnConfirmDelete;

        #endregion

        #region Constructor

        public DeleteBorePage(string filePath, EventHandler onConfirmDelete)
        {
            InitializeComponent();

            this.filePath = filePath;
            // Adding a null handler leaves the event null, which the null-conditional invoke on
            // confirm tolerates.
            OnConfirmDelete += onConfirmDelete;
        }

        #endregion

        #region Event Handlers

        async void OnDeleteConfirmClicked(object sender, EventArgs args)
        {
            BoreFileService.DeleteFile(filePath);

            OnConfirmDelete?.Invoke(this, new EventArgs());
            // The handler runs after the file is deleted and before the modal closes.
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        async void OnDeleteCancelClicked(object sender, EventArgs args)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
        #endregion
    }
}
