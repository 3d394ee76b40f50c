/*
 * Lists checklist sections mapped for display. It uses a claim's sections when a claim is passed
 * in, remembered or present on the selected job, and otherwise the job's own sections. The claim
 * it uses is stored as the selected claim. Picking a section stores that section and opens its
 * question list in the background.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CheckList;
using ActivityManager.Core.ViewModels.Base;
using MvvmCross.Navigation;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>The checklist's sections: of the selected job, or of a warranty claim.</summary>
    public class ChecklistViewModel : AuditBaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private ClaimModel _claim;
        private ObservableCollection<SectionPresentationModel> sections;
        private SectionPresentationModel selectedSection;

        public ChecklistViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public override void Prepare(BaseModel parameter)
        {
            _claim = parameter as ClaimModel;
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            var job = _sharedVariables.GetSelectedJob();
            // When no claim is passed, a job with claims falls back to the remembered claim and
            // then to the first claim, e.g. a job with claims A and B and none selected shows A's
            // sections.
            if (_claim == null && job?.Claims != null && job.Claims.Count > 0)
                _claim = _sharedVariables.GetSelectedClaim() ?? job.Claims.First();
            if (_claim != null)
                _sharedVariables.SetSelectedClaim(_claim);

            // A copy: the question page's background save replaces items of these sections meanwhile.
            var source = (_claim != null ? _claim.Sections : job?.Sections ?? new List<SectionModel>()).ToArray();
            Sections = new ObservableCollection<SectionPresentationModel>(source.Select(x =>
            {
                var section = _mapper.Map<SectionPresentationModel>(x);
                // Each section carries the claim, which is null for a job without claims.
                section.SelectedClaim = _claim;
                return section;
            }));
            await Task.CompletedTask;
        }

        public ObservableCollection<SectionPresentationModel> Sections
        {
            get => sections;
            set
            {
                sections = value;
                RaisePropertyChanged(() => Sections);
            }
        }

        /// <summary>Selecting a section opens its questions.</summary>
        public SectionPresentationModel SelectedSection
        {
            get => selectedSection;
            set
            {
                selectedSection = value;
                RaisePropertyChanged(() => SelectedSection);
                // A null selection only updates the property and does not navigate.
                if (value != null)
                {
                    _sharedVariables.SetSelectedSection(value);
                    // Navigation runs on the thread pool and is not awaited, so the setter returns
                    // at once.
                    Task.Run(() => _navigationService.Navigate<QuestionListViewModel, BaseModel>(value));
                }
            }
        }
    }
}
