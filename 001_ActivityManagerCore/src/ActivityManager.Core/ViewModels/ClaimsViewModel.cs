/*
 * Shows the selected job's warranty claims as presentation copies. When one is picked, it finds
 * the matching claim on the job by id, stores it as the selected claim and opens its checklist in
 * the background.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CheckList;
using ActivityManager.Core.ViewModels.Base;
using MvvmCross.Navigation;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>A warranty job's claims; each opens its own checklist.</summary>
    public class ClaimsViewModel : AuditBaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private ObservableCollection<ClaimPresentationModel> claims;
        private ClaimPresentationModel selectedClaim;

        public ClaimsViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // With no job, or a job without claims, the list is empty.
            var job = _sharedVariables.GetSelectedJob();
            // Copies: the question page's background save replaces items of the job's claims list and of a claim's sections meanwhile.
            Claims = new ObservableCollection<ClaimPresentationModel>((job?.Claims?.ToArray() ?? new ClaimModel[0])
                .Select(x => _mapper.Map<ClaimPresentationModel>(new ClaimModel { Id = x.Id, ClaimNumber = x.ClaimNumber,
                    RepairOrderNumber = x.RepairOrderNumber, ChassisNumber = x.ChassisNumber, Sections = x.Sections.ToList() })));
        }

        public ObservableCollection<ClaimPresentationModel> Claims
        {
            get => claims;
            set
            {
                claims = value;
                RaisePropertyChanged(() => Claims);
            }
        }

        /// <summary>Selecting a claim opens its checklist.</summary>
        public ClaimPresentationModel SelectedClaim
        {
            get => selectedClaim;
            set
            {
                selectedClaim = value;
                RaisePropertyChanged(() => SelectedClaim);
                if (value != null)
                {
                    // The job's own claim is looked up by id and passed on instead of the
                    // presentation copy; a claim that is no longer on the job is ignored.
                    var claim = _sharedVariables.GetSelectedJob()?.Claims?.FirstOrDefault(x => x.Id == value.Id);
                    if (claim != null)
                    {
                        _sharedVariables.SetSelectedClaim(claim);
                        Task.Run(() => _navigationService.Navigate<ChecklistViewModel, BaseModel>(claim));
                    }
                }
            }
        }
    }
}
