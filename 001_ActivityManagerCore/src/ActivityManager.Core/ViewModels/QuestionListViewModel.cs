/*
 * Lists the questions of one checklist section and opens the one the user picks. Prepare stores
 * the section passed in. Each time the view appears, ViewAppearing rebuilds QuestionList from that
 * section, giving every question a localization key and a translated name, and then sets the
 * completion colours from the client config. Picking a question records it on the section and
 * navigates to QuestionViewModel with the whole section. The bottom bar has back and next buttons
 * routed through MenuViewModel, disabled save and add buttons, and a submit button.
 */
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CheckList;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.ViewModels.Base;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace ActivityManager.Core.ViewModels
{
    public class QuestionListViewModel : AuditBaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private SectionPresentationModel SelectedSection;
        private ObservableCollection<QuestionPresentationModel> questionList;
        private QuestionPresentationModel selectedQuestion;

        public QuestionListViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;

            // Computed once, when the view model is built: if MenuViewModel.NextViewModel is null
            // or empty there is no next view, so the right-hand arrow is disabled.
            var disableNextButton = string.IsNullOrEmpty(MenuViewModel.NextViewModel);
            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton
                {
                    Location = LocationEnum.Left,
                    Icon = FontAwesomeIcon.AngleLeft,
                    Command = MenuViewModel.NavigateCommand,
                    CommandParameter = MenuViewModel.CurrentViewModel
                },
                new CommandButton
                {
                    Location = LocationEnum.MidLeft,
                    Icon = FontAwesomeIcon.Save,
                    Disabled = true
                },
                new CommandButton
                {
                    Location = LocationEnum.Center,
                    Icon = FontAwesomeIcon.Plus,
                    Disabled = true
                },
                new CommandButton
                {
                    Location = LocationEnum.MidRight,
                    Icon = FontAwesomeIcon.Submit,
                    Command = SubmitCommand
                },
                new CommandButton
                {
                    Location = LocationEnum.Right,
                    Command = MenuViewModel.NavigateCommand,
                    CommandParameter = MenuViewModel.NextViewModel,
                    Icon = FontAwesomeIcon.AngleRight,
                    Disabled = disableNextButton
                }
            };
        }

        public override void Prepare(BaseModel parameter)
        {
            // Any other parameter type is ignored. SelectedSection then keeps its earlier value,
            // or stays null, in which case ViewAppearing returns before loading anything.
            if (parameter is SectionPresentationModel checkList)
            {
                SelectedSection = checkList;
            }
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            if (SelectedSection == null) return;
            UserDialogs.Instance.ShowLoading(WorkingTranslated);

            // Emptying the old collection one item at a time raises a removal notification for
            // each item to anything still bound to it, before the new collection replaces it.
            if (QuestionList != null && QuestionList.Count > 0)
            {
                while (QuestionList.Count > 0)
                {
                    QuestionList.RemoveAt(0);
                }
            }
            var list = await SetupNames(SelectedSection);
            QuestionList = new ObservableCollection<QuestionPresentationModel>(list);
            SetUpColors();
            UserDialogs.Instance.HideLoading();
        }

        private async Task<List<QuestionPresentationModel>> SetupNames(SectionPresentationModel section)
        {
            // The prefix runs up to and including the first underscore: "Sec3_Name" gives "Sec3_",
            // so question 7 gets the key "Sec3_7_ShortName". With no underscore, IndexOf returns
            // -1, the prefix is empty and the key becomes "7_ShortName".
            var baseName = section.LocalizationKey.Substring(0, section.LocalizationKey.IndexOf('_') + 1);
            foreach (var quest in section.Questions)
            {
                quest.LocalizationKey = $"{baseName}{quest.Number}_ShortName";
                // The current name is passed along with the key. Questions are changed in place,
                // and because of ConfigureAwait(false) the rest of the loop may run off the UI
                // thread.
                quest.Name = await _translationService.GetString(quest.LocalizationKey, quest.Name).ConfigureAwait(false);
            }

            return section.Questions;
        }

        private void SetUpColors()
        {
            // Green and red are used unless the config exists and all three colour strings are
            // non-empty, including NotStartedColor, which this class never applies.
            if (ClientConfig == null || string.IsNullOrEmpty(ClientConfig.CompleteColor) || string.IsNullOrEmpty(ClientConfig.IncompleteColor) ||
                string.IsNullOrEmpty(ClientConfig.NotStartedColor))
            {
                CompletedColor = Color.Green;
                IncompleteColor = Color.Red;
            }
            else
            {
                CompletedColor = Color.FromHex(ClientConfig.CompleteColor);
                IncompleteColor = Color.FromHex(ClientConfig.IncompleteColor);
            }
        }

        private Color completedColor;
        public Color CompletedColor
        {
            get { return completedColor; }
            set
            {
                completedColor = value;
                RaisePropertyChanged(() => CompletedColor);
            }
        }

        private Color incompleteColor;
        public Color IncompleteColor
        {
            get { return incompleteColor; }
            set
            {
                incompleteColor = value;
                RaisePropertyChanged(() => IncompleteColor);
            }
        }

        public ObservableCollection<QuestionPresentationModel> QuestionList
        {
            get { return questionList; }
            set
            {
                questionList = value;
                RaisePropertyChanged(() => QuestionList);
            }
        }

        public QuestionPresentationModel SelectedQuestion
        {
            get => selectedQuestion;
            set
            {
                selectedQuestion = value;
                RaisePropertyChanged(() => SelectedQuestion);
                // Navigation is started on a thread-pool task and not awaited, so the setter
                // returns at once. A null selection still raises the change, but then nothing
                // navigates.
                Task.Run(async () =>
                {
                    await NavigateToQuestion();
                }).ConfigureAwait(false);
            }
        }

        private async Task NavigateToQuestion()
        {
            if (SelectedQuestion != null)
            {
                // The question view receives only the section, so the chosen question is stored on
                // it first.
                SelectedSection.SelectedQuestion = SelectedQuestion;
                await _navigationService.Navigate<QuestionViewModel, BaseModel>(SelectedSection).ConfigureAwait(false);
            }
        }
    }
}
