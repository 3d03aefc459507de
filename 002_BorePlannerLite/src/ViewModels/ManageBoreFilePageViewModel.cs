using System.Collections.ObjectModel;
using BorePlannerLite.Models;
using BorePlannerLite.Services;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// The list of saved bore plans.
    /// </summary>
    public class ManageBoreFilePageViewModel : BaseViewModel
    {
        private readonly BoreFileService _boreFileService;

        public ManageBoreFilePageViewModel(BoreFileService boreFileService)
        {
            _boreFileService = boreFileService;
            RefreshItems();
        }

        public ObservableCollection<BoreFileItem> BoreFileItems { get; } = new ObservableCollection<BoreFileItem>();

        /// <summary>
        /// Reads the saved plans again, e.g. after one was deleted.
        /// </summary>
        public void RefreshItems()
        {
            BoreFileItems.Clear();
            foreach (var item in _boreFileService.GetBoreFileItems())
            {
                BoreFileItems.Add(item);
            }
        }
    }
}
