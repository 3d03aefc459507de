/*
 * Lists saved bore plans, opens a selected one in the aerial master-detail page, and handles
 * deletion through a confirmation page whose callback refreshes the list. The repository is
 * resolved once and used both by the view model's service and for loading.
 */
using System;
using Galrinor.BoreAssist.Repository.BorePlanRepository;
using Galrinor.BoreAssist.Models;
using Xamarin.Forms;
using System.Collections.Generic;
using BorePlannerLite.ViewModels;
using BorePlannerLite.Services;
using BorePlannerLite.Models;

namespace BorePlannerLite.Views
{
	public partial class ManageBoreFilePage : ContentPage
	{
		private readonly ManageBoreFilePageViewModel ViewModel;
		private readonly IWorksiteRepository repo = null;

		public ManageBoreFilePage()
		{
			InitializeComponent();

			NavigationBar.PrimaryLabelText = "Manage existing plans";
			NavigationBar.ButtonSource = "back_arrow";
			NavigationBar.ActionButton.Clicked += GoBack;

			// The service needs a worksite to be built; this single-empty-path worksite is not the
			// one opened later.
			Worksite worksite = new Worksite(new List<BorePath> { new BorePath() });

			repo = DependencyService.Resolve<IWorksiteRepository>();
			BoreFileService boreFileService = new BoreFileService(worksite, repo);

			ViewModel = new ManageBoreFilePageViewModel(boreFileService);
			BindingContext = ViewModel;

			BoreFilesList.ItemSelected += async (sender, e) =>
			{

				if (e.SelectedItem == null) return;

				var item = e.SelectedItem as BoreFileItem;

				((ListView)sender).SelectedItem = null;
				Worksite boreWorksite = repo.Load(item.BoreFilePath);

				// A plan whose selected bore is named "cannedall" is replaced by the service's
				// canned worksite.
				if (boreWorksite.SelectedBore.Name == "cannedall")
				{
					boreWorksite = BoreFileService.CannedWorksite();
				}	

				await Application.Current.MainPage.Navigation.PushAsync(new NavPageWithoutBar(new AerialMasterDetailPage(boreWorksite)));
			};
		}

		async void OnDeleteBoreClicked(object sender, EventArgs args)
		{
			await Application.Current.MainPage.Navigation.PushModalAsync(new DeleteBorePage((string)((ImageButton)sender).CommandParameter, OnConfirmDelete), true);
		}

		/// <summary>
		/// Passed to DeleteBorePage as its callback; it reloads the view model's items.
		/// </summary>
		void OnConfirmDelete(object sender, EventArgs args)
		{
			ViewModel.RefreshItems();
		}

		private async void GoBack(object sender, EventArgs e)
		{
			await Application.Current.MainPage.Navigation.PopAsync();
		}
	}
}
