/*
 * Receives an action through Prepare and fills the editable properties from it when the view
 * appears. On save it writes those properties back into that same object and closes the page with
 * it as the result; going back closes with null. The status labels come from the action or the
 * translation service. The responsible parties come from the selected job's activity, so Prepare
 * must run before ViewAppearing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Actions;
using ActivityManager.Core.Models.Calendar;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.ViewModels.Base;
using MvvmCross.Commands;
using Xamarin.Forms;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>Edits one action: title, responsible party and name, due date, open or closed; gives it back on save.</summary>
    public class ActionsDetailsViewModel : ActivityBaseViewModel
    {
        private ActionPresentationModel _action;
        private string title;
        private string responsibleName;
        private DateTime newActionDate;
        private bool statusOpen;
        private ResponsiblePartyModel selectedResponsibleParty;
        private ObservableCollection<ResponsiblePartyModel> responsibleParties = new ObservableCollection<ResponsiblePartyModel>();
        /// <summary>
        /// English fallbacks, used until ViewAppearing replaces them with the action's or the
        /// translated texts.
        /// </summary>
        private string openTranslated = "Open";
        private string closedTranslated = "Closed";

        public ActionsDetailsViewModel()
        {
            // Toggles the bound status only; nothing is written to the action until save.
            CloseActionCommand = new MvxAsyncCommand<object>(ToggleStatus);
            // Closing with null hands back no action, so property edits made on this page are
            // dropped.
            GoBackWithOutSavingCommand = new MvxAsyncCommand<object>(_ => _navigationService.Close(this, null));
            SaveActionAndGoBackCommand = new MvxAsyncCommand<object>(SaveActionAndGoBack);

            // Only the back and save buttons have commands; the other three are disabled and have
            // none.
            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton { Command = GoBackWithOutSavingCommand, Location = LocationEnum.Left, Icon = FontAwesomeIcon.AngleLeft },
                new CommandButton { Command = SaveActionAndGoBackCommand, Location = LocationEnum.MidLeft, Icon = FontAwesomeIcon.Save },
                new CommandButton { Location = LocationEnum.Center, Icon = FontAwesomeIcon.Plus, Disabled = true },
                new CommandButton { Location = LocationEnum.MidRight, Icon = FontAwesomeIcon.Submit, Disabled = true },
                new CommandButton { Location = LocationEnum.Right, Disabled = true }
            };
        }

        public override void Prepare(BaseModel parameter)
        {
            // A parameter that is not an ActionPresentationModel leaves _action null.
            _action = parameter as ActionPresentationModel;
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            // Without an action from Prepare, nothing is loaded and the fields stay empty.
            if (_action == null)
                return;

            // The action's own translated text wins; the service is asked only when that text is
            // null.
            openTranslated = _action.OpenTranslated ?? await _translationService.GetString("Open", "Open").ConfigureAwait(false);
            closedTranslated = _action.ClosedTranslated ?? await _translationService.GetString("Closed", "Closed").ConfigureAwait(false);

            var activities = await _apiService.GetActivities(false).ConfigureAwait(false);
            // Picks the activity of the selected job; with no selected job or no match, the party
            // list is empty.
            var activity = activities?.FirstOrDefault(x => SelectedJob != null && x.ActivityId == SelectedJob.ActivityId);
            ResponsibleParties = new ObservableCollection<ResponsiblePartyModel>(activity?.ResponsibleTypes ?? new List<ResponsiblePartyModel>());

            Title = _action.Title;
            ResponsibleName = _action.ResponsibleName;
            // Matches by name so that the picker's selection is an item of its own list; if no
            // name matches, the action's own party is kept even though the list lacks it.
            SelectedResponsibleParty = ResponsibleParties.FirstOrDefault(x => x.Name == _action.ResponsibleParty?.Name) ?? _action.ResponsibleParty;
            // An action with no due date defaults to seven days after today's UTC date, e.g.
            // opened on the 10th it shows the 17th.
            NewActionDate = _action.DueDate == default(DateTime) ? DateTime.UtcNow.Date.AddDays(7) : _action.DueDate;
            StatusOpen = _action.StatusOpen;
        }

        public IMvxAsyncCommand<object> CloseActionCommand { get; private set; }
        public IMvxAsyncCommand<object> GoBackWithOutSavingCommand { get; private set; }
        public IMvxAsyncCommand<object> SaveActionAndGoBackCommand { get; private set; }

        /// <summary>
        /// Marks today's local date as a selectable special date.
        /// </summary>
        public List<SpecialDate> SpecialDates { get; } = new List<SpecialDate> { new SpecialDate(DateTime.Today) { Selectable = true } };

        public string Title
        {
            get => title;
            set { title = value; RaisePropertyChanged(() => Title); }
        }

        public string ResponsibleName
        {
            get => responsibleName;
            set { responsibleName = value; RaisePropertyChanged(() => ResponsibleName); }
        }

        public DateTime NewActionDate
        {
            get => newActionDate;
            set { newActionDate = value; RaisePropertyChanged(() => NewActionDate); }
        }

        public ObservableCollection<ResponsiblePartyModel> ResponsibleParties
        {
            get => responsibleParties;
            set { responsibleParties = value; RaisePropertyChanged(() => ResponsibleParties); }
        }

        public ResponsiblePartyModel SelectedResponsibleParty
        {
            get => selectedResponsibleParty;
            set { selectedResponsibleParty = value; RaisePropertyChanged(() => SelectedResponsibleParty); }
        }

        /// <summary>
        /// StatusText and StatusColor derive from this value, so both are raised together with it.
        /// </summary>
        public bool StatusOpen
        {
            get => statusOpen;
            set
            {
                statusOpen = value;
                RaisePropertyChanged(() => StatusOpen);
                RaisePropertyChanged(() => StatusText);
                RaisePropertyChanged(() => StatusColor);
            }
        }

        /// <summary>
        /// Shows the English fallbacks until ViewAppearing has set the labels.
        /// </summary>
        public string StatusText => StatusOpen ? openTranslated : closedTranslated;

        public Color StatusColor => StatusOpen ? Color.Green : Color.Red;

        private Task ToggleStatus(object arg)
        {
            StatusOpen = !StatusOpen;
            return Task.CompletedTask;
        }

        private async Task SaveActionAndGoBack(object arg)
        {
            // An untitled action is not saved and the page stays open.
            if (string.IsNullOrEmpty(Title))
                return;

            // Only an action without an id gets a new one; an edited action keeps its id.
            if (_action.ActionId == Guid.Empty)
                _action.ActionId = Guid.NewGuid();
            _action.Title = Title;
            _action.ResponsibleName = ResponsibleName;
            _action.ResponsibleParty = SelectedResponsibleParty;
            _action.DueDate = NewActionDate;
            _action.StatusOpen = StatusOpen;
            // Closes with the same object that Prepare received, now updated, as the page's
            // result.
            await _navigationService.Close(this, _action).ConfigureAwait(false);
        }
    }
}
