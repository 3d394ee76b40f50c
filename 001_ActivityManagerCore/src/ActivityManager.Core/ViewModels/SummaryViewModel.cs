/*
 * Builds a read-only summary of the selected job's questions for display. Each section row carries
 * counts of questions, answered and passed, and a trailing total row sums them. ViewAppearing
 * takes the claim path when the job has claims, grouping sections under each claim; otherwise it
 * summarises the job's own sections. ViewDisappearing swaps in an empty model. The constructor
 * sets five bottom buttons: the previous and next buttons navigate through the menu, save and add
 * are disabled, and submit runs SubmitCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.ViewModels.Base;
using ActivityManager.Core.Constants;
using ActivityManager.Core.InternalServices;
using ActivityManager.Core.InternalServices.DeviceService;
using ActivityManager.Core.InternalServices.Localization;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CheckList;
using ActivityManager.Core.Models.PurchaseReport;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.API.APIService;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Xamarin.Forms;

namespace ActivityManager.Core.ViewModels
{
    public class SummaryViewModel : AuditBaseViewModel
    {
        SummaryPresentationModel selectedItem;
        /// <summary>
        /// Starts as an empty non-claim model so bindings have an object before ViewAppearing fills
        /// it.
        /// </summary>
        SummaryPresentationModel displayedSummary = new SummaryPresentationModel(false);
        ObservableCollection<SummaryClaimItem> displayedClaims = new ObservableCollection<SummaryClaimItem>();
        ObservableCollection<SummarySectionItem> displayedSections = new ObservableCollection<SummarySectionItem>();
        public IMvxAsyncCommand<object> OnSectionTappedCommand { get; private set; }
        bool accordionDefaultOpen;
        public SummaryViewModel()
        {
            // A null or empty neighbour name disables the matching arrow button.
            var disablePrev = string.IsNullOrEmpty(MenuViewModel.PreviousViewModel);
            var disableNext = string.IsNullOrEmpty(MenuViewModel.NextViewModel);
            // Command parameters and disabled flags are read once, when the view model is built.
            // Later changes to the menu's previous or next entries do not update these buttons.
            BottomButtons = new ObservableCollection<CommandButton>
                {
                    new CommandButton { Location = LocationEnum.Left, Icon = FontAwesomeIcon.AngleLeft, Command = MenuViewModel.NavigateCommand, CommandParameter = MenuViewModel.PreviousViewModel, Disabled = disablePrev },
                    new CommandButton { Location = LocationEnum.MidLeft, Icon = FontAwesomeIcon.Save, Disabled = true },
                    new CommandButton { Location = LocationEnum.Center, Icon = FontAwesomeIcon.Plus, Disabled = true },
                    new CommandButton { Location = LocationEnum.MidRight, Icon = FontAwesomeIcon.Submit, Command = SubmitCommand },
                    new CommandButton { Location = LocationEnum.Right, Command = MenuViewModel.NavigateCommand, CommandParameter = MenuViewModel.NextViewModel, Icon = FontAwesomeIcon.AngleRight, Disabled = disableNext }
                };
        }

        /// <summary>
        /// Without a selected job it logs an error and returns before the loading dialog opens. A
        /// job with at least one claim uses the claim overload. A null or empty claim list falls
        /// through to the section overload, which receives SelectedJob.Sections as it is.
        /// </summary>
        public override async void ViewAppearing()
        {
            if (SelectedJob == null) {
                Serilog.Log.Error("Failed getting the selected job");
                return;
            }
            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            if (SelectedJob.Claims != null && SelectedJob.Claims.Count > 0)
            {
                DisplayedSummary = await PopulatePresentationModel(SelectedJob.Claims);
            }
            else
            {
                DisplayedSummary = await PopulatePresentationModel(SelectedJob.Sections);
            }
            UserDialogs.Instance.HideLoading();
        }
        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            // Resetting here means the next appearance starts from an empty summary rather than
            // the previous job's rows.
            DisplayedSummary = new SummaryPresentationModel(false);
        }
        /// <summary>
        /// ViewAppearing and ViewDisappearing assign only this display property. Each assignment
        /// raises a change notification so the bound view redraws.
        /// </summary>
        public SummaryPresentationModel DisplayedSummary
        {
            get { return displayedSummary; }
            set
            {
                displayedSummary = value;
                RaisePropertyChanged(() => DisplayedSummary);
            }
        }
        public ObservableCollection<SummaryClaimItem> DisplayedClaims
        {
            get { return displayedClaims; }
            set
            {
                displayedClaims = value;
                RaisePropertyChanged(() => DisplayedClaims);
            }
        }
        public ObservableCollection<SummarySectionItem> DisplayedSections
        {
            get { return displayedSections; }
            set
            {
                displayedSections = value;
                RaisePropertyChanged(() => DisplayedSections);
            }
        }
        public SummaryPresentationModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }
        public bool AccordionDefaultOpen
        {
            get { return accordionDefaultOpen; }
            set
            {
                accordionDefaultOpen = value;
                RaisePropertyChanged(() => AccordionDefaultOpen);
            }
        }
        /// <summary>
        /// Builds one SummaryClaimItem per claim, each holding its section rows plus a total row.
        /// The model is created with true here, while the section overload passes false. A null or
        /// empty claim list returns the model with no claims added.
        /// </summary>
        async Task<SummaryPresentationModel> PopulatePresentationModel(List<ClaimModel> claims)
        {
            SummaryPresentationModel presentationModel = new SummaryPresentationModel(true);
            // A question counts towards TotalQuestionsPassed when Passed.Value equals either
            // entry, but IsPassed on the question row is true only for "Pass". With answers
            // "Pass", "Let" and "Fail", a section shows 2 passed while only the first question row
            // is marked passed.
            List<string> passedStates = new List<string> { "Pass", "Let" };
            // The label for the total row is fetched once and reused for every claim.
            string totalText = await _translationService.GetString("Total", "Total").ConfigureAwait(false);
            if (claims != null && claims.Count > 0)
            {
                // The total row appended after each claim's sections sums the counts over that
                // claim's sections only. PercentageForPass is summed as well, so sections with 80
                // and 90 give 170 on the total row.
                foreach (var claim in claims)
                {
                    // Create section items
                    ObservableCollection<SummarySectionItem> sectionItems = new ObservableCollection<SummarySectionItem>();
                    foreach (var section in claim.Sections)
                    {
                        // Counts come straight from the section's Questions: three questions with
                        // two answered give TotalQuestions 3 and TotalQuestionsAnswered 2.
                        // IsSectionComplete is set true whatever those counts are.
                        SummarySectionItem sectionItem = new SummarySectionItem
                        {
                            Name = section.Name,
                            Number = section.Number,
                            TotalQuestions = section.Questions.Count,
                            TotalQuestionsAnswered = section.Questions.Count(x => x.Answered.Value == true),
                            TotalQuestionsPassed = section.Questions.Count(x => passedStates.Exists(y => y == x.Passed.Value)),
                            PercentageForPass = section.PercentageForPass,
                            IsSectionComplete = true
                        };
                        // Create each question item for each section
                        foreach (var question in section.Questions)
                        {
                            // Question rows follow the section's question order, and IsAnswered
                            // copies Answered.Value directly.
                            SummaryQuestionItem questionItem = new SummaryQuestionItem
                            {
                                Number = question.Number,
                                ShortName = question.Name,
                                IsAnswered = question.Answered.Value,
                                IsPassed = question.Passed.Value == "Pass"
                            };
                            sectionItem.Questions.Add(questionItem);
                        }
                        sectionItems.Add(sectionItem);
                    }
                    // Add the literal totals
                    sectionItems.Add(
                        new SummarySectionItem
                        {
                            Name = totalText,
                            Number = "",
                            TotalQuestions = claim.Sections.Sum(x => x.Questions.Count),
                            TotalQuestionsAnswered = claim.Sections.Sum(x => x.Questions.Count(y => y.Answered.Value == true)),
                            TotalQuestionsPassed = claim.Sections.Sum(x => x.Questions.Count(y => passedStates.Exists(z => z == y.Passed.Value))),
                            PercentageForPass = claim.Sections.Sum(x => x.PercentageForPass),
                            IsSectionComplete = true,
                            IsSectionAccordionArrowVisible = false
                        }
                    );
                    // Populate the claim item with sections
                    SummaryClaimItem claimItem = new SummaryClaimItem
                    {
                        ClaimNumber = claim.ClaimNumber,
                        ChassisNumber = claim.ChassisNumber,
                        RepairOrderNumber = claim.RepairOrderNumber,
                        Sections = sectionItems,
                        IsClaimComplete = false
                    };
                    // Add the claim item to the presentation model
                    if (presentationModel.Claims == null)
                        presentationModel.Claims = new ObservableCollection<SummaryClaimItem>();
                    // Claims is created on first use when the model does not already provide it,
                    // and claims are added in input order.
                    presentationModel.Claims.Add(claimItem);
                }
            }
            return presentationModel;
        }
        /// <summary>
        /// Flat variant for jobs without claims: each section row, then one total row, goes
        /// straight into presentationModel.Sections. The total is therefore the last entry even for
        /// an empty input list, where every total is 0.
        /// </summary>
        async Task<SummaryPresentationModel> PopulatePresentationModel(List<SectionModel> sectionItems)
        {
            SummaryPresentationModel presentationModel = new SummaryPresentationModel(false);
            List<string> passedStates = new List<string> { "Pass", "Let" };
            string totalText = await _translationService.GetString("Total", "Total").ConfigureAwait(false);
            if (presentationModel.Sections == null)
                presentationModel.Sections = new ObservableCollection<SummarySectionItem>();
            // Create section items
            ObservableCollection<SummarySectionItem> sections = new ObservableCollection<SummarySectionItem>();
            // Rows are added in the order of the input list.
            foreach (var section in sectionItems)
            {
                SummarySectionItem sectionItem = new SummarySectionItem
                {
                    Name = section.Name,
                    Number = section.Number,
                    TotalQuestions = section.Questions.Count,
                    TotalQuestionsAnswered = section.Questions.Count(x => x.Answered.Value == true),
                    TotalQuestionsPassed = section.Questions.Count(x => passedStates.Exists(y => y == x.Passed.Value)),
                    PercentageForPass = section.PercentageForPass,
                    IsSectionComplete = true
                };
                // Create each question item for each section
                foreach (var question in section.Questions)
                {
                    SummaryQuestionItem questionItem = new SummaryQuestionItem
                    {
                        Number = question.Number,
                        ShortName = question.Name,
                        IsAnswered = question.Answered.Value,
                        IsPassed = question.Passed.Value == "Pass"
                    };
                    sectionItem.Questions.Add(questionItem);
                }
                sections.Add(sectionItem);
                presentationModel.Sections.Add(sectionItem);
            }
            // Totals span every input section: with sections of 4 and 6 questions, TotalQuestions
            // is 10. PercentageForPass is the plain sum of the sections' values, not an average.
            SummarySectionItem totalSectionItem = new SummarySectionItem
            {
                Name = totalText,
                Number = "",
                TotalQuestions = sectionItems.Sum(x => x.Questions.Count),
                TotalQuestionsAnswered = sectionItems.Sum(x => x.Questions.Count(y => y.Answered.Value == true)),
                TotalQuestionsPassed = sectionItems.Sum(x => x.Questions.Count(y => passedStates.Exists(z => z == y.Passed.Value))),
                PercentageForPass = sectionItems.Sum(x => x.PercentageForPass),
                IsSectionComplete = true,
                IsSectionAccordionArrowVisible = false
            };
            sections.Add(totalSectionItem);
            // Adding the total after the loop keeps it below all section rows; its accordion arrow
            // is hidden and its Number is empty.
            presentationModel.Sections.Add(totalSectionItem);
            return presentationModel;
        }
    }
}
