/*
 * Shows, adds, edits, deletes and toggles the open or closed state of the actions that belong to
 * the selected job. These are either the actions of one agenda item or those of the last meeting's
 * key points. Prepare picks the mode from the passed agenda item, and ViewAppearing loads the
 * translated labels and then calls UpdateList, which turns the stored ActionModel list into
 * ActionPresentationModel rows bound to CloseActionCommand. Selecting a row opens an action sheet
 * whose choice leads to editing through ActionsDetailsViewModel or to deletion. Each change writes
 * into SelectedJob, persists it through UpdateAgenda or UpdateActions, and rebuilds the displayed
 * list with UpdateList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Actions;
using ActivityManager.Core.Models.Agenda;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.ViewModels.Base;
using AutoMapper;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Serilog;
using Xamarin.Forms;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>
    /// Keeps two sources of actions apart through AgendaMode. In agenda mode the list lives on the
    /// matching AgendaModel in SelectedJob.Agenda; otherwise it lives on
    /// SelectedJob.LastMeetingKeyPointsModel.Actions. Each method that changes actions branches on
    /// that flag the same way.
    /// </summary>
    public class ActionsViewModel : ActivityBaseViewModel
    {
        /// <summary>
        /// Item passed in Prepare. Its AgendaItemId locates the job's matching agenda entry, and
        /// its Actions list serves as a guard when deleting.
        /// </summary>
        private AgendaItemPresentationModel AgendaItem;
        /// <summary>
        /// Stays false until Prepare receives an agenda item with a non-default id, and stays false
        /// when Prepare gets any other parameter.
        /// </summary>
        private bool AgendaMode;

        /// <summary>
        /// These labels are empty until ViewAppearing loads them. UpdateList, AddAction and
        /// ShowPopUp pass them into rows and the action sheet, so they need to be loaded first.
        /// </summary>
        private string EditActionTranslated = string.Empty;
        private string DeleteActionTranslated = string.Empty;
        private string CancelTranslated = string.Empty;
        private string SelectActionTranslated = string.Empty;
        private string OpenTranslated = string.Empty;
        private string ClosedTranslated = string.Empty;
        private string TitleTranslated = string.Empty;
        private string ResponsiblePartyTranslated = string.Empty;
        private string ResponsibleNameTranslated = string.Empty;
        private string DueDateTranslated = string.Empty;
        private bool noActions;
        private bool actionsListVisible;

        /// <summary>
        /// Starts as an empty collection so the bound view has a list before the first UpdateList
        /// replaces it.
        /// </summary>
        private ObservableCollection<ActionPresentationModel> displayedActionsList = new ObservableCollection<ActionPresentationModel>();
        private ActionPresentationModel selectedItem;


        /// <summary>
        /// Creates the commands before building the buttons, because the centre button takes
        /// AddActionCommand. The five buttons run left to right, and Save is always disabled.
        /// </summary>
        public ActionsViewModel()
        {
            AddActionCommand = new MvxAsyncCommand<object>(AddAction);
            CloseActionCommand = new MvxAsyncCommand<ActionPresentationModel>(CloseAction);

            // A null or empty neighbour name in MenuViewModel disables the matching arrow; for
            // example, a null PreviousViewModel makes the left button disabled.
            bool disablePrevVM = string.IsNullOrEmpty(MenuViewModel.PreviousViewModel);
            bool disableNextVM = string.IsNullOrEmpty(MenuViewModel.NextViewModel);

            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton()
                {
                    Location = LocationEnum.Left,
                    Icon = FontAwesomeIcon.AngleLeft,
                    Command = MenuViewModel.NavigateCommand,
                    CommandParameter = MenuViewModel.PreviousViewModel,
                    Disabled = disablePrevVM,
                },
                new CommandButton
                {
                    Location = LocationEnum.MidLeft,
                    Icon = FontAwesomeIcon.Save,
                    Disabled = true
                },
                new CommandButton()
                {
                    Command = AddActionCommand,
                    Location = LocationEnum.Center,
                    Icon = FontAwesomeIcon.Plus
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
                    Disabled = disableNextVM,
                }
            };
        }

        /// <summary>
        /// Only an AgendaItemPresentationModel parameter changes anything; any other parameter
        /// leaves AgendaMode false and the constructor's buttons in place.
        /// </summary>
        public override void Prepare(BaseModel parameter)
        {
            if (parameter is AgendaItemPresentationModel passedAgendaItem)
            {
                AgendaItem = passedAgendaItem;

                // An id equal to new Guid() (Guid.Empty) selects key-point mode, so the view works
                // on the last meeting's actions instead of an agenda entry.
                if (AgendaItem.AgendaItemId == new Guid())
                {
                    AgendaMode = false;
                }
                else
                {
                    AgendaMode = true;
                    // In agenda mode the buttons are replaced. Left goes back to AgendaViewModel
                    // and Add stays enabled, while Save, Submit and the right arrow are disabled
                    // and carry no command.
                    BottomButtons = new ObservableCollection<CommandButton>
                    {
                        ///Back to AgendaView
                        new CommandButton()
                        {
                            Location = LocationEnum.Left,
                            Icon = FontAwesomeIcon.AngleLeft,
                            Command = MenuViewModel.NavigateCommand,
                            CommandParameter = "AgendaViewModel",
                            Disabled = false,
                        },
                        new CommandButton
                        {
                            Location = LocationEnum.MidLeft,
                            Icon = FontAwesomeIcon.Save,
                            Disabled = true
                        },
                        new CommandButton()
                        {
                            Command = AddActionCommand,
                            Location = LocationEnum.Center,
                            Icon = FontAwesomeIcon.Plus,
                            Disabled = false,
                        },
                        new CommandButton
                        {
                            Location = LocationEnum.MidRight,
                            Icon = FontAwesomeIcon.Submit,
                            Disabled = true
                        },
                        new CommandButton
                        {
                            Location = LocationEnum.Right,
                            Icon = FontAwesomeIcon.AngleRight,
                            Disabled = true,
                        }
                    };
                }
            }
        }

        /// <summary>
        /// This async void lifecycle override shows a loading dialog and awaits each translation in
        /// turn. It then resets the list flags, and it hides the dialog on both the early exit and
        /// the normal end.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            UserDialogs.Instance.ShowLoading(WorkingTranslated);

            // Each GetString takes a key and an English fallback. The labels are loaded before
            // UpdateList because rows receive them when they are created.
            EditActionTranslated = await _translationService.GetString("EditAction", "Edit Action").ConfigureAwait(false);
            DeleteActionTranslated = await _translationService.GetString("DeleteAction", "Delete Action").ConfigureAwait(false);
            CancelTranslated = await _translationService.GetString("Cancel", "Cancel").ConfigureAwait(false);
            SelectActionTranslated = await _translationService.GetString("SelectAction", "Select Action").ConfigureAwait(false);
            OpenTranslated = await _translationService.GetString("Open", "Open").ConfigureAwait(false);
            ClosedTranslated = await _translationService.GetString("Closed", "Closed").ConfigureAwait(false);
            TitleTranslated = await _translationService.GetString("Title", "Title").ConfigureAwait(false);
            ResponsiblePartyTranslated = await _translationService.GetString("ResponsibleParty", "Responsible Party").ConfigureAwait(false);
            ResponsibleNameTranslated = await _translationService.GetString("ResponsibleName", "Responsible Name").ConfigureAwait(false);
            DueDateTranslated = await _translationService.GetString("DueDate", "Due Date").ConfigureAwait(false);

            // The flags start in the empty-list state so the view shows no actions if the job
            // check below exits early.
            NoActions = true;
            ActionsListVisible = false;

            // Without a selected job there is nothing to list, so the error is logged and the
            // loading dialog is still hidden before returning.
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
        /// Builds a fresh collection of rows from the stored actions and sets DisplayedActionsList,
        /// NoActions and ActionsListVisible. It does all of this synchronously and returns a
        /// completed task, so callers can await it the same way as the async methods.
        /// </summary>
        private Task UpdateList()
        {
            var actionsPresentationModelList = new ObservableCollection<ActionPresentationModel>();

            if (AgendaMode)
            {
                var agendaActionsPresentationModelList = new List<ActionPresentationModel>();

                // Looks up the job's agenda entry that has the passed item's id. Its Actions may
                // be null, which leaves the collection below empty.
                var actionsList = SelectedJob.Agenda.Find(a => a.AgendaItemId == AgendaItem.AgendaItemId).Actions;

                if (actionsList != null)
                {
                    foreach (var action in actionsList)
                    {
                        var actionPresentationModel = new ActionPresentationModel(TitleTranslated, ResponsiblePartyTranslated, ResponsibleNameTranslated, DueDateTranslated, AgendaMode)
                        {
                            Title = action.Title,
                            ActionId = action.ActionId,
                            DueDate = action.DueDate,
                            ResponsibleName = action.ResponsibleName,
                            ResponsibleParty = action.ResponsibleParty,
                            StatusOpen = action.StatusOpen,
                            Command = CloseActionCommand
                        };

                        // Each row is its own command parameter, so CloseAction receives the
                        // tapped row and can read its ActionId and StatusOpen.
                        actionPresentationModel.CommandParameter = actionPresentationModel;

                        agendaActionsPresentationModelList.Add(actionPresentationModel);
                    }

                    // A second pass assigns the label properties, including Open and Closed, which
                    // the constructor does not receive, and then adds each row to the displayed
                    // collection.
                    foreach (var actionPresentationModel in agendaActionsPresentationModelList)
                    {
                        actionPresentationModel.ResponsibleNameTranslated = ResponsibleNameTranslated;
                        actionPresentationModel.ResponsiblePartyTranslated = ResponsiblePartyTranslated;
                        actionPresentationModel.ClosedTranslated = ClosedTranslated;
                        actionPresentationModel.OpenTranslated = OpenTranslated;
                        actionPresentationModel.TitleTranslated = TitleTranslated;

                        actionsPresentationModelList.Add(actionPresentationModel);
                    }
                }

                DisplayedActionsList = actionsPresentationModelList;
                // For example, three actions give NoActions false and ActionsListVisible true. A
                // null or empty Actions list gives an empty collection, so NoActions is true and
                // the list is hidden.
                NoActions = DisplayedActionsList == null || !(DisplayedActionsList.Count > 0);
                ActionsListVisible = !NoActions;
            }
            else
            {
                // Key-point mode builds rows the same way, but it passes false for the agenda flag
                // and sets labels and values in one pass.
                var actionsList = SelectedJob.LastMeetingKeyPointsModel.Actions;

                if (actionsList != null)
                {
                    foreach (var action in actionsList)
                    {
                        var actionPresentationModel = new ActionPresentationModel(TitleTranslated, ResponsiblePartyTranslated, ResponsibleNameTranslated, DueDateTranslated,false)
                        {
                            Command = CloseActionCommand
                        };
                        actionPresentationModel.CommandParameter = actionPresentationModel;
                        actionPresentationModel.OpenTranslated = OpenTranslated;
                        actionPresentationModel.ClosedTranslated = ClosedTranslated;
                        actionPresentationModel.Title = action.Title;
                        actionPresentationModel.ResponsibleParty = action.ResponsibleParty;
                        actionPresentationModel.ResponsibleName = action.ResponsibleName;
                        actionPresentationModel.DueDate = action.DueDate;
                        actionPresentationModel.ActionId = action.ActionId;
                        actionPresentationModel.StatusOpen = action.StatusOpen;

                        actionsPresentationModelList.Add(actionPresentationModel);
                    }
                }

                //Copy to DisplayedActionList
                if (actionsPresentationModelList.Any())
                {
                    DisplayedActionsList = actionsPresentationModelList;
                    // Only the last row has HasLine set to false; with three rows, only index 2 is
                    // changed.
                    DisplayedActionsList[DisplayedActionsList.Count - 1].HasLine = false;
                    NoActions = false;
                }
                else
                {
                    // With no actions, the previously assigned DisplayedActionsList is kept, and
                    // only NoActions and, through it, ActionsListVisible change.
                    NoActions = true;
                }
               
                ActionsListVisible = !NoActions;
            }
            

            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs from the SelectedItem setter. It offers Edit and Delete in an action sheet and
        /// compares the returned text ordinally with the translated labels to pick the branch.
        /// </summary>
        private async Task ShowPopUp()
        {
            string[] options = { EditActionTranslated, DeleteActionTranslated };

            var result = await UserDialogs.Instance.ActionSheetAsync(SelectActionTranslated, CancelTranslated, null, null, options);

            if (result.Equals(EditActionTranslated, StringComparison.Ordinal))
            {
                // GoToEditAction already refreshes the list and clears the selection, so this
                // branch returns without the refresh at the end.
                await GoToEditAction();
                SelectedItem = null;
                return;
            }

            if (result.Equals(DeleteActionTranslated, StringComparison.Ordinal))
            {
                if (AgendaMode)
                {
                    // Deletion in agenda mode runs only when the passed agenda item has a non-null
                    // Actions list. The removal itself acts on the job's matching agenda entry,
                    // and ?? turns a null list there into an empty one.
                    if (AgendaItem.Actions != null)
                    {
                        var actionsList = SelectedJob.Agenda.Find(a => a.AgendaItemId == AgendaItem.AgendaItemId).Actions ?? new List<ActionModel>();
                        actionsList.RemoveAll(x => x.ActionId == SelectedItem.ActionId);

                        // The filtered list goes through the mapper, and the result is stored back
                        // on the agenda entry before the whole agenda is persisted.
                        var actionIModelList = _mapper.Map<List<ActionModel>>(actionsList);

                        var agendaItemWithUpdatedActions = SelectedJob.Agenda.Find(a => a.AgendaItemId == AgendaItem.AgendaItemId);
                        agendaItemWithUpdatedActions.Actions = actionIModelList;

                        await UpdateAgenda(SelectedJob.Agenda);
                    }
                }
                else
                {
                    var actionsList = SelectedJob.LastMeetingKeyPointsModel.Actions;

                    // A null key-point list skips RemoveAll and is passed on as null to
                    // UpdateActions.
                    actionsList?.RemoveAll(x => x.ActionId == SelectedItem.ActionId);
                    await UpdateActions(actionsList);
                }
            }

            // Reached after a deletion and also when the sheet is cancelled, so the list is
            // rebuilt in either case before the selection is cleared.
            await UpdateList();

            SelectedItem = null;
        }

        /// <summary>
        /// Does nothing unless a row is selected. It navigates to ActionsDetailsViewModel with the
        /// selected row and awaits the BaseModel that screen returns.
        /// </summary>
        private async Task GoToEditAction()
        {
            if (SelectedItem != null)
            {
                var result = await _navigationService.Navigate<ActionsDetailsViewModel, BaseModel, BaseModel>(SelectedItem).ConfigureAwait(false);
                
                var resultAction = _mapper.Map<ActionModel>(result);

                if (AgendaMode)
                {
                    var actionsList = SelectedJob.Agenda.Find(a => a.AgendaItemId == AgendaItem.AgendaItemId).Actions;

                    // A null list is replaced by a new one, so the update and store steps below
                    // always have a list to work on.
                    actionsList ??= new List<ActionModel>();

                    if (resultAction != null)
                    {
                        // Every stored action whose ActionId matches the result gets its five
                        // editable fields overwritten. With no match, or a null resultAction,
                        // nothing changes, but the list is still stored and saved.
                        actionsList.Where(x => x.ActionId == resultAction.ActionId).ToList().ForEach(x =>
                        {
                            x.Title = resultAction.Title;
                            x.ResponsibleParty = resultAction.ResponsibleParty;
                            x.ResponsibleName = resultAction.ResponsibleName;
                            x.DueDate = resultAction.DueDate;
                            x.StatusOpen = resultAction.StatusOpen;
                        });
                    }
                    var actionIModelList = _mapper.Map<List<ActionModel>>(actionsList);


                    var agendaItemWithUpdatedActions = SelectedJob.Agenda.Find(a => a.AgendaItemId == AgendaItem.AgendaItemId);
                    agendaItemWithUpdatedActions.Actions = actionIModelList;

                    await UpdateAgenda(SelectedJob.Agenda);
                }
                else
                {
                    var actionsList = SelectedJob.LastMeetingKeyPointsModel.Actions;

                    actionsList ??= new List<ActionModel>();

                    if (resultAction != null)
                    {
                        actionsList.Where(x => x.ActionId == resultAction.ActionId).ToList().ForEach(x =>
                        {
                            x.Title = resultAction.Title;
                            x.ResponsibleParty = resultAction.ResponsibleParty;
                            x.ResponsibleName = resultAction.ResponsibleName;
                            x.DueDate = resultAction.DueDate;
                            x.StatusOpen = resultAction.StatusOpen;
                        });
                    }
                    await UpdateActions(actionsList);
                }

                // The refresh and the clearing of SelectedItem happen here for both modes.
                // Clearing re-enters the setter, but a null value opens no popup.
                await UpdateList();

                SelectedItem = null;
            }
        }

        /// <summary>
        /// Stores the list on the job's last-meeting key points and awaits the shared job update.
        /// It then calls ServerSave with a label naming this method.
        /// </summary>
        public async Task UpdateActions(List<ActionModel> Actions)
        {
            SelectedJob.LastMeetingKeyPointsModel.Actions = Actions;
            await _sharedVariables.UpdateJob(SelectedJob);
            ServerSave($"ActionViewModel: {nameof(UpdateActions)}");
        }

        /// <summary>
        /// Follows the same sequence as UpdateActions but replaces the whole agenda; callers pass
        /// SelectedJob.Agenda itself after changing one entry.
        /// </summary>
        public async Task UpdateAgenda(List<AgendaModel> Agenda)
        {
            SelectedJob.Agenda = Agenda;
            await _sharedVariables.UpdateJob(SelectedJob);
            ServerSave($"ActionViewModel: {nameof(UpdateAgenda)}");
        }

        public IMvxAsyncCommand<object> AddActionCommand { get; private set; }

        /// <summary>
        /// Builds a new open action with a fresh Guid, the current labels and the current mode,
        /// then opens the details screen. Nothing is stored when that screen returns null.
        /// </summary>
        private async Task AddAction(object parameter)
        {
            var action = new ActionPresentationModel(TitleTranslated, ResponsiblePartyTranslated,
                ResponsibleNameTranslated, DueDateTranslated,AgendaMode)
            {
                OpenTranslated = OpenTranslated,
                ClosedTranslated = ClosedTranslated,
                ActionId = Guid.NewGuid(),
                StatusOpen = true,
                AgendaMode = AgendaMode,
                Command = CloseActionCommand
            };
            action.CommandParameter= action;
            var result = await _navigationService.Navigate<ActionsDetailsViewModel, BaseModel, BaseModel>(action).ConfigureAwait(false);

            if (!(result is null))
            {
                // The result is cast to ActionPresentationModel, so any other BaseModel type
                // returned by the details screen throws InvalidCastException here.
                var actionResult = (ActionPresentationModel)result;
                var resultActionModel = _mapper.Map<ActionModel>(actionResult);
                if (AgendaMode)
                {
                    var parentAgendaItem = AgendaItem;
                    var actionsList = SelectedJob.Agenda.Find(a => a.AgendaItemId == parentAgendaItem.AgendaItemId).Actions;
                    actionsList ??= new List<ActionModel>();

                    actionsList.Add(resultActionModel);

                    // Assigning the list back is needed when the entry's Actions was null, because
                    // the new list created above is not yet attached to the entry.
                    SelectedJob.Agenda.Where(a => a.AgendaItemId == AgendaItem.AgendaItemId).FirstOrDefault().Actions = actionsList;

                    await UpdateAgenda(SelectedJob.Agenda);
                }
                else
                {
                    var actionsList = SelectedJob.LastMeetingKeyPointsModel.Actions;

                    actionsList ??= new List<ActionModel>();

                    actionsList.Add(resultActionModel);

                    // UpdateActions attaches the list to the key points, which matters when a new
                    // list replaced a null one above.
                    await UpdateActions(actionsList);
                }
                await UpdateList();
            }
        }

        public IMvxAsyncCommand<ActionPresentationModel> CloseActionCommand { get; private set; }

        /// <summary>
        /// Toggles rather than only closes: the row's StatusOpen flips, so true becomes false and
        /// false becomes true. The same new value is written to the stored action before saving and
        /// rebuilding.
        /// </summary>
        private async Task CloseAction(ActionPresentationModel item)
        {
            // item.CommandParameter is the row itself, as set in UpdateList and AddAction, so
            // these reads give the tapped row's id and status.
            var actionIdToBeMarkedAsClosed = item.CommandParameter.ActionId;
            var tempOpenValue = item.CommandParameter.StatusOpen;
            item.CommandParameter.StatusOpen = !tempOpenValue;

            if (AgendaMode)
            {
                // In agenda mode the stored action is found on the matching agenda entry by the
                // row's ActionId. In key-point mode it is found by the id read above, which holds
                // the same value.
                var agendaActionToBeClosed = SelectedJob.Agenda.Where(a => a.AgendaItemId == AgendaItem.AgendaItemId).FirstOrDefault().Actions.Where(x => x.ActionId == item.ActionId).FirstOrDefault();
                agendaActionToBeClosed.StatusOpen = !tempOpenValue;
                
                await UpdateAgenda(SelectedJob.Agenda);
            }
            else
            {
                var actionsList = SelectedJob.LastMeetingKeyPointsModel.Actions;
                var actionToBeClosed = actionsList.Where(x => x.ActionId == actionIdToBeMarkedAsClosed).FirstOrDefault();
                actionToBeClosed.StatusOpen = !tempOpenValue;

                await UpdateActions(actionsList);
            }
            await UpdateList();
        }

        /// <summary>
        /// Both flags raise PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool NoActions
        {
            get => noActions;
            set
            {
                noActions = value;
                RaisePropertyChanged(() => NoActions);
            }
        }

        public bool ActionsListVisible
        {
            get => actionsListVisible;
            set
            {
                actionsListVisible = value;
                RaisePropertyChanged(() => ActionsListVisible);
            }
        }

        /// <summary>
        /// Replacing the collection raises a change for the property itself; UpdateList swaps in
        /// new collections rather than editing the current one.
        /// </summary>
        public ObservableCollection<ActionPresentationModel> DisplayedActionsList
        {
            get => displayedActionsList;
            set
            {
                displayedActionsList = value;
                RaisePropertyChanged(() => DisplayedActionsList);
            }
        }

        /// <summary>
        /// Setting a non-null row starts ShowPopUp without awaiting it, and the discard keeps the
        /// setter synchronous. Setting null, as ShowPopUp and GoToEditAction do when they finish,
        /// only clears the selection.
        /// </summary>
        public ActionPresentationModel SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
                if (SelectedItem != null)
                {
                    _ = ShowPopUp();
                }
            }
        }
    }    
}
