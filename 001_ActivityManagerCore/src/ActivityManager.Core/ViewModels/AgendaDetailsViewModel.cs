/*
 * Backs a screen that creates or edits one agenda item and hands it back to the screen that opened
 * it. Prepare stores the incoming item and picks edit or create mode from its id. ViewAppearing
 * then loads the item's values into the bound properties. The save command writes the bound title
 * and text back onto that stored item and closes with it. The back command closes with the stored
 * item as it was, or with null. Prepare has to run before ViewAppearing and before either command.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Agenda;
using ActivityManager.Core.Models.CommandBinding;
using MvvmCross.Commands;
using ActivityManager.Core.ViewModels.Base;


namespace ActivityManager.Core.ViewModels
{
    public class AgendaDetailsViewModel : ActivityBaseViewModel
    {
        private AgendaItemPresentationModel AgendaItem;

        private bool EditionMode;

        private string title;

        private bool userCreated;

        private string text;

        public AgendaDetailsViewModel()
        {
            SaveAgendaItemAndGoBackCommand = new MvxAsyncCommand<object>(SaveAgendaItemAndGoBack);
            GoBackWithOutSavingCommand = new MvxAsyncCommand<object>(GoBackWithOutSaving);
            // Only the back and save buttons get commands; the other three are shown disabled.
            BottomButtons = new ObservableCollection<CommandButton> {
                    new CommandButton()
                    { Command = GoBackWithOutSavingCommand, Location = LocationEnum.Left, Icon = FontAwesomeIcon.AngleLeft },
                    new CommandButton()
                    { Command = SaveAgendaItemAndGoBackCommand, Location = LocationEnum.MidLeft, Icon = FontAwesomeIcon.Save },
                    new CommandButton()
                    { Location = LocationEnum.Center, Icon = FontAwesomeIcon.Plus, Disabled = true},
                    new CommandButton
                    { Location = LocationEnum.MidRight, Icon = FontAwesomeIcon.Submit, Disabled = true },
                    new CommandButton
                    { Location = LocationEnum.Right, Command = MenuViewModel.NavigateCommand, Disabled = true }
            };
        }

        public override void Prepare(BaseModel parameter)
        {
            // A null parameter, or a model of another type, leaves AgendaItem unset and
            // EditionMode false.
            if (!(parameter is null))
            {
                if (parameter is AgendaItemPresentationModel passedAgendaItem)
                {
                    AgendaItem = passedAgendaItem;

                    // new Guid() equals Guid.Empty, so an item that has no id yet opens in create
                    // mode and any other id opens in edit mode.
                    if (AgendaItem.AgendaItemId == new Guid())
                    {
                        EditionMode = false;
                    }
                    else
                    {
                        EditionMode = true; 
                    }
                }
            }
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // The loading dialog is shown and hidden within this one synchronous method, around
            // the copying of values into the bound properties.
            UserDialogs.Instance.ShowLoading(WorkingTranslated);

            if (EditionMode)
            {
                Title = AgendaItem.Title;
                Text = AgendaItem.Text;
                UserCreated = AgendaItem.IsUserAdded;
            }
            else
            {
                // In create mode Title and Text keep their current values and only the
                // user-created flag is set.
                UserCreated = true;
            }    

            UserDialogs.Instance.HideLoading();
        }

        public string Title
        {
            get => title;
            set
            {
                title = value;
                this.RaisePropertyChanged(() => Title);
            }
        }

        public bool UserCreated
        {
            get => userCreated;
            set
            {
                userCreated = value;
                this.RaisePropertyChanged(() => UserCreated);
            }
        }

        public string Text
        {
            get => text;
            set
            {
                text = value;
                this.RaisePropertyChanged(() => Text);
            }
        }

        public IMvxAsyncCommand<object> SaveAgendaItemAndGoBackCommand { get; private set; }

        private async Task SaveAgendaItemAndGoBack(object arg)
        {
            // A null or empty title makes save do nothing and leaves the screen open; a title made
            // only of spaces still passes.
            if (Title is null || Title == string.Empty)
            {
                return;
            }
            else
            {
                if (!EditionMode)
                {
                    // A new item gets its id only here, so an item closed without saving keeps the
                    // empty id.
                    AgendaItem.AgendaItemId = Guid.NewGuid();
                }
                

                // The edited values are written onto the stored item, which is then passed as the
                // close result.
                AgendaItem.Title = Title;
                AgendaItem.Text = Text;

                await _navigationService.Close(this, AgendaItem).ConfigureAwait(false);
            }
        }

        public IMvxAsyncCommand<object> GoBackWithOutSavingCommand { get; private set; }

        private async Task GoBackWithOutSaving(object arg)
        {
            // Edits in the bound properties are not copied here, so the item keeps its earlier
            // title and text. It is returned only if both are non-empty; otherwise, for example
            // when its text is empty, the screen closes with null.
            if (!(AgendaItem is null) && !string.IsNullOrEmpty(AgendaItem.Title) && !string.IsNullOrEmpty(AgendaItem.Text))
            {
                await _navigationService.Close(this,AgendaItem).ConfigureAwait(false);
            }
            else
            {
                await _navigationService.Close(this, null).ConfigureAwait(false);
            }
                       
        }
    }
}
