/*
 * Shows the user's unread notifications, fetched when the page appears, with a loading indicator
 * while they load. NoNotifications and ListNotificationsVisible follow the displayed list.
 * Selecting an item marks it on the server, removes it from the list and then clears the
 * selection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.Notification;
using ActivityManager.Core.ViewModels.Base;
using Acr.UserDialogs;

namespace ActivityManager.Core.ViewModels
{
    /// <summary>The user's notifications; selecting one dismisses it.</summary>
    public class NotificationsViewModel : BaseViewModel
    {
        private ObservableCollection<NotificationModel> displayedNotifications = new ObservableCollection<NotificationModel>();
        private NotificationModel selectedItem;
        private bool noNotifications;

        public NotificationsViewModel()
        {
            ActionButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton { Location = LocationEnum.Left, Icon = FontAwesomeIcon.Hamburger }
            };
            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton { Location = LocationEnum.Left, Icon = FontAwesomeIcon.Home, Command = MenuViewModel.TasksCommand }
            };
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            var notifications = await _apiService.GetNotifications(true).ConfigureAwait(false);
            // A null result is shown as an empty list, and read notifications are left out.
            DisplayedNotifications = new ObservableCollection<NotificationModel>((notifications ?? new System.Collections.Generic.List<NotificationModel>()).Where(x => !x.Read));
            UserDialogs.Instance.HideLoading();
        }

        public ObservableCollection<NotificationModel> DisplayedNotifications
        {
            get => displayedNotifications;
            set
            {
                displayedNotifications = value;
                // Set on every replacement so that the empty message and the list swap visibility
                // together; a null list counts as empty.
                NoNotifications = value == null || value.Count == 0;
                RaisePropertyChanged(() => DisplayedNotifications);
            }
        }

        public bool NoNotifications
        {
            get => noNotifications;
            set
            {
                noNotifications = value;
                RaisePropertyChanged(() => NoNotifications);
                // ListNotificationsVisible is derived from this flag, so it is raised here as
                // well.
                RaisePropertyChanged(() => ListNotificationsVisible);
            }
        }

        public bool ListNotificationsVisible => !NoNotifications;

        /// <summary>Selecting a notification dismisses it.</summary>
        public NotificationModel SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
                // Clearing the selection sets null, which does not trigger a second dismiss.
                if (value != null)
                    Dismiss(value);
            }
        }

        /// <summary>
        /// The setter does not wait for this call, so the list changes only after the server call
        /// returns.
        /// </summary>
        private async void Dismiss(NotificationModel notification)
        {
            await _apiService.MarkNotification(notification.NotificationId).ConfigureAwait(false);
            // Rebuilds the list without that id, which also updates NoNotifications, e.g.
            // dismissing the last notification shows the empty message.
            DisplayedNotifications = new ObservableCollection<NotificationModel>(DisplayedNotifications.Where(x => x.NotificationId != notification.NotificationId));
            // The field is cleared directly so that the setter does not run again, and the change
            // is then raised so the view's selection clears.
            selectedItem = null;
            await RaisePropertyChanged(() => SelectedItem);
        }
    }
}
