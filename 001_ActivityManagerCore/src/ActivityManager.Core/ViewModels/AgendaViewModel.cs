/*
 * Shows the selected job's agenda as a list and lets the user add, edit or delete agenda items and
 * add actions to them. ViewAppearing first loads the translated labels and then builds the list
 * with UpdateList. Selecting an item opens an action sheet, and the chosen label decides whether
 * to view actions, edit or delete. Each change edits SelectedJob.Agenda, saves it through
 * UpdateAgenda, and then rebuilds the displayed list from that agenda. The label fields must be
 * loaded before the sheet runs, because the choice is matched back to them by exact text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using MvvmCross.Commands;

using ActivityManager.Core.Models.Agenda;
using ActivityManager.Core.Models;
using Acr.UserDialogs;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.Actions;
using MvvmCross.ViewModels;
using ActivityManager.Core.ViewModels.Base;
using Serilog;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>
    /// Drives the agenda screen through bound properties, five bottom buttons and two async
    /// commands, and keeps the displayed list in step with the job's agenda.
    /// </summary>
    public class AgendaViewModel : ActivityBaseViewModel
    {
        /// <summary>
        /// Translated labels stay empty until ViewAppearing fills them. ShowPopUp finds out which
        /// option was picked only by comparing the returned text with these strings.
        /// </summary>
        string ViewActionsForAgendaItemTranslated = String.Empty;
        string DeleteAgendaItemTranslated = String.Empty;
        string CancelTranslated = String.Empty;
        string SelectActionTranslated = String.Empty;
        string NumberOfActionsTranslated = String.Empty;
        string EditAgendaItemTranslated = String.Empty;


        public AgendaViewModel() : base()
        {
            // Both commands are created before BottomButtons, so the Center button gets a non-null
            // command. UpdateList later gives the add-action command to every list item.
            AddAgendaItemCommand = new MvxAsyncCommand<object>(AddAgendaItem);
            AddActionToAgendaItemCommand = new MvxAsyncCommand<object>(AddActionToAgendaItem);

            // An arrow is disabled when the menu has no previous or next view model name, for
            // example when PreviousViewModel is null or empty.
            bool disableNext = string.IsNullOrEmpty(MenuViewModel.NextViewModel);
            bool disableBack = string.IsNullOrEmpty(MenuViewModel.PreviousViewModel);
            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton
                {
                    // Buttons run left to right: back, a Save button that has no command and is
                    // always disabled, add item, submit through the base SubmitCommand, and next.
                    Location = LocationEnum.Left,
                    Icon = FontAwesomeIcon.AngleLeft,
                    Command = MenuViewModel.NavigateCommand,
                    CommandParameter = MenuViewModel.PreviousViewModel,
                    Disabled = disableBack
                },
                new CommandButton
                {
                    Location = LocationEnum.MidLeft,
                    Icon = FontAwesomeIcon.Save,
                    Disabled = true
                },
                new CommandButton
                {
                    Command = AddAgendaItemCommand,
                    Location = LocationEnum.Center,
                    Icon = FontAwesomeIcon.Plus,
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
                    Disabled = disableNext
                },
            };
        }


        #region VISUALIZATION
        /// <summary>
        /// Shows a loading overlay, loads the labels one after another, resets the empty-state
        /// flags, and builds the list only when a job is selected. The overlay is hidden on both
        /// paths.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            UserDialogs.Instance.ShowLoading(WorkingTranslated);

            ViewActionsForAgendaItemTranslated = await _translationService.GetString("ViewActions", "View actions for this agenda item").ConfigureAwait(false);
            DeleteAgendaItemTranslated = await _translationService.GetString("DeleteAgendaItem", "Delete agenda item").ConfigureAwait(false);
            CancelTranslated = await _translationService.GetString("Cancel", "Cancel").ConfigureAwait(false);
            SelectActionTranslated = await _translationService.GetString("SelectAction", "Select Action").ConfigureAwait(false);
            NumberOfActionsTranslated = await _translationService.GetString("NumberOfActions", "Number of actions").ConfigureAwait(false);
            EditAgendaItemTranslated = await _translationService.GetString("EditAgendaItem", "Edit Agenda Item").ConfigureAwait(false);

            // The empty state stays visible until UpdateList finds items, so a missing job leaves
            // the empty view shown.
            NoAgendaItems = true;
            AgendaItemsListVisible = false;

            // With no selected job, the method logs the problem and stops without building a list.
            if (SelectedJob == null)
            {
                Log.Error("Failed getting the selected job");
                UserDialogs.Instance.HideLoading();
                return;
            }
            await UpdateList();
            UserDialogs.Instance.HideLoading();
        }


        /// <summary>
        /// Builds a new collection on every call and assigns it in one step, so a single change
        /// notification replaces the whole list. The work is synchronous and returns a completed
        /// Task so callers can await it like the other steps.
        /// </summary>
        private Task UpdateList()
        {
            var list = new ObservableCollection<AgendaItemPresentationModel>();

            var jobAgenda = SelectedJob.Agenda;
            if (jobAgenda != null && jobAgenda.Count > 0)
            {
                foreach (var item in jobAgenda)
                {
                    // Each item's command is the add-action command, and its parameter is set to
                    // the item itself. That way AddActionToAgendaItem receives the exact item
                    // whose button was tapped.
                    var agendaItem = new AgendaItemPresentationModel(NumberOfActionsTranslated, FontAwesomeIcon.Plus, false)
                    {
                        AgendaItemId = item.AgendaItemId,
                        Title = item.Title,
                        Text = item.Text,
                        IsUserAdded = item.IsUserAdded,
                        Command = AddActionToAgendaItemCommand
                    };
                    agendaItem.CommandParameter = agendaItem;
                    list.Add(agendaItem);

                    // Actions are copied into presentation models. An agenda item with null
                    // Actions gets an empty list, not null.
                    var actions = new List<ActionPresentationModel>();
                    if (item.Actions != null)
                    {
                        foreach (var action in item.Actions)
                        {
                            var actionItem = new ActionPresentationModel(null, null, null, null, false)
                            {
                                ActionId = action.ActionId,
                                DueDate = action.DueDate,
                                ResponsibleName = action.ResponsibleName,
                                ResponsibleParty = action.ResponsibleParty,
                                StatusOpen = action.StatusOpen,
                                Title = action.Title
                            };
                            actions.Add(actionItem);
                        }
                    }
                    agendaItem.Actions = actions;
                }
            }

            // The list is never null here, so Any alone decides the state. For example, an agenda
            // with three items shows three rows, and only the third has HasLine set to false.
            if (list != null && list.Any())
            {
                DisplayedAgendaItemsList = list;
                DisplayedAgendaItemsList.Last().HasLine = false;
                NoAgendaItems = false;
            }
            else
            {
                NoAgendaItems = true;
            }

            // Keeps the two visibility flags opposite to each other.
            AgendaItemsListVisible = !NoAgendaItems;
            // Clearing the selection lets the same row be tapped again. Setting it to null does
            // not open the popup.
            SelectedItem = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Delete is offered only for user-added items. An item with IsUserAdded false gets just
        /// the view and edit options.
        /// </summary>
        private async Task ShowPopUp()
        {
            string[] DisplayedOptions = { };
            if (SelectedItem.IsUserAdded)
            {
                DisplayedOptions = new string[] { ViewActionsForAgendaItemTranslated, EditAgendaItemTranslated, DeleteAgendaItemTranslated };
            }
            else
            {
                DisplayedOptions = new string[] { ViewActionsForAgendaItemTranslated, EditAgendaItemTranslated };
            }

            // Cancel returns the cancel text, which matches none of the three checks below, so
            // nothing happens except clearing the selection.
            var selection = await UserDialogs.Instance.ActionSheetAsync(SelectActionTranslated, CancelTranslated, null, null, DisplayedOptions);

            if (selection.Equals(ViewActionsForAgendaItemTranslated, StringComparison.Ordinal))
            {
                await GoToViewActionList();
            }

            if (selection.Equals(EditAgendaItemTranslated, StringComparison.Ordinal))
            {
                await GoToEditAgendaItem();
            }

            if (selection.Equals(DeleteAgendaItemTranslated, StringComparison.Ordinal))
            {
                // Removes every agenda entry with the selected id and saves only when at least one
                // existed. The list is rebuilt in either case.
                if (SelectedJob.Agenda.Where(a => a.AgendaItemId == SelectedItem.AgendaItemId).FirstOrDefault() != null)
                {
                    SelectedJob.Agenda.RemoveAll(a => a.AgendaItemId == SelectedItem.AgendaItemId);
                    await UpdateAgenda(SelectedJob.Agenda);
                }
                await UpdateList();
            }
            SelectedItem = null;
        }

        private async Task GoToViewActionList()
        { 
            if (SelectedItem != null)
            {
                // Opens the action list for the selected item. The navigation result is not used.
                await _navigationService.Navigate<ActionsViewModel, BaseModel, BaseModel>(SelectedItem).ConfigureAwait(false);
            }
        }
        private async Task GoToEditAgendaItem()
        {
            if (SelectedItem != null)
            {
                // A null result ends the method early, without rebuilding the list and without
                // clearing SelectedItem.
                var result = await _navigationService.Navigate<AgendaDetailsViewModel, BaseModel, BaseModel>(SelectedItem).ConfigureAwait(false);
                if (result == null)
                {
                    return;
                }
                var editedItem = (AgendaItemPresentationModel)result;
                // The edited item is mapped back to a model, but only Title and Text are copied
                // onto the existing entry with the same id. Its actions and other fields are left
                // as they were.
                var agendaItem = _mapper.Map<AgendaModel>(editedItem);

                var agendaList = SelectedJob.Agenda;
                var existingAgendaItem = agendaList.Where(x => x.AgendaItemId == agendaItem.AgendaItemId).FirstOrDefault();
                existingAgendaItem.Title = agendaItem.Title;
                existingAgendaItem.Text = agendaItem.Text;
                await UpdateAgenda(SelectedJob.Agenda);
            }
            await UpdateList();
            SelectedItem = null;
        }


        /// <summary>
        /// Replaces the job's agenda with the given list and saves the whole job through the shared
        /// variables service.
        /// </summary>
        public async Task UpdateAgenda(List<AgendaModel> Agenda)
        {
            SelectedJob.Agenda = Agenda;
            await _sharedVariables.UpdateJob(SelectedJob, false);
        }


        #endregion

        #region COMMANDS



        #region ADD AGENDA ITEM
        public IMvxAsyncCommand<object> AddAgendaItemCommand { get; private set; }
        private async Task AddAgendaItem(object parameter)
        {
            // The new item starts with an empty Guid and no actions. Whatever the details screen
            // returns is mapped and appended without further changes.
            var newItem = new AgendaItemPresentationModel(NumberOfActionsTranslated, FontAwesomeIcon.Plus, true)
            {
                Actions = new List<ActionPresentationModel>(),
                AgendaItemId = Guid.Empty,
                Command = AddActionToAgendaItemCommand
            };
            newItem.CommandParameter = newItem;
            var result = await _navigationService.Navigate<AgendaDetailsViewModel, BaseModel, BaseModel>(newItem).ConfigureAwait(false);
            if (result != null)
            {
                var item = (AgendaItemPresentationModel)result;
                var newAgendaItem = _mapper.Map<AgendaModel>(item);
                // When the job has no agenda yet, a new list is started here. UpdateAgenda then
                // assigns it to the job.
                var agendaList = SelectedJob.Agenda ?? (new List<AgendaModel>());
                agendaList.Add(newAgendaItem);
                await UpdateAgenda(agendaList);
                await UpdateList();
            }
        }
        #endregion

        #region ADD ACTION
        public IMvxAsyncCommand<object> AddActionToAgendaItemCommand { get; private set; }
        /// <summary>
        /// Expects the agenda item that UpdateList or AddAgendaItem set as the command parameter. A
        /// null parameter or any other type does nothing.
        /// </summary>
        private async Task AddActionToAgendaItem(object parameter)
        {
            if (parameter != null)
            {
                var AgendaItemParameter = parameter as AgendaItemPresentationModel;
                if (AgendaItemParameter != null)
                {
                    // The new action is appended to the mapped item's actions. That list then
                    // replaces Actions on the job's agenda entry with the same id. For example, an
                    // item with two actions ends up with three.
                    var AgendaItem = _mapper.Map<AgendaModel>(AgendaItemParameter);

                    // The draft action gets a fresh Guid and an open status before the details
                    // screen edits it.
                    var newActionItem = new ActionPresentationModel(null, null, null, null, false)
                    {
                        ActionId = Guid.NewGuid(),
                        StatusOpen = true,
                    };

                    // A null result means the action screen returned nothing, so nothing is added
                    // or saved.
                    var result = await _navigationService.Navigate<ActionsDetailsViewModel, BaseModel, BaseModel>(newActionItem).ConfigureAwait(false);
                    if (result != null)
                    {
                        var actionItem = (ActionPresentationModel)result;
                        var newAction = _mapper.Map<ActionModel>(actionItem);

                        var actionsList = AgendaItem.Actions ?? (new List<ActionModel>());
                        actionsList.Add(newAction);
                        SelectedJob.Agenda.Where(a => a.AgendaItemId == AgendaItem.AgendaItemId).FirstOrDefault().Actions = actionsList;
                        await UpdateAgenda(SelectedJob.Agenda);
                        await UpdateList();
                    }
                }
            }
        }
        #endregion


        #endregion

        #region VARIABLES

        private ObservableCollection<AgendaItemPresentationModel> displayedAgendaItemsList;
        public ObservableCollection<AgendaItemPresentationModel> DisplayedAgendaItemsList
        {
            get { return displayedAgendaItemsList; }
            set
            {
                displayedAgendaItemsList = value;
                RaisePropertyChanged(() => DisplayedAgendaItemsList);
            }
        }

        AgendaItemPresentationModel selectedItem;
        /// <summary>
        /// Setting a non-null value opens the action-sheet popup. The call is not awaited, so the
        /// setter returns while the sheet is still open.
        /// </summary>
        public AgendaItemPresentationModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
                if (SelectedItem != null)
                {
                    ShowPopUp();
                }
            }
        }

        /// <summary>
        /// UpdateList sets this flag. AgendaItemsListVisible is always set to its opposite.
        /// </summary>
        bool noAgendaItems;
        public bool NoAgendaItems
        {
            get { return noAgendaItems; }
            set
            {
                noAgendaItems = value;
                RaisePropertyChanged(() => NoAgendaItems);
            }
        }

        bool agendaItemsListVisible;
        public bool AgendaItemsListVisible
        {
            get { return agendaItemsListVisible; }
            set
            {
                agendaItemsListVisible = value;
                RaisePropertyChanged(() => AgendaItemsListVisible);
            }
        }

        #endregion
    }
}
