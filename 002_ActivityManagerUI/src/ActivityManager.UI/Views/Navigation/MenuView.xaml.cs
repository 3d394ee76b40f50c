/*
 * Menu page code-behind: picking a menu item calls MasterDetailView.ToggleClicked, runs the item's
 * command with its view-model name and clears the selection, while three taps run the view model's
 * SecretMenuCommand.
 */
using ActivityManager.Core.ViewModels;
using ActivityManager.UI.CustomControls;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Master, WrapInNavigationPage = false, NoHistory = true, Animated = true)]
    public partial class MenuView
    {
        /// <summary>
        /// Counts taps since the last reset; it reaches 3, then returns to 0.
        /// </summary>
        private int TapCount;
        public MenuView()
        {
            InitializeComponent();
        }

        new public MenuViewModel ViewModel
        {
            // The cast throws InvalidCastException if the base view model is not a MenuViewModel.
            get => (MenuViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        #region UI Events

        private async void MenuListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            var item = MenuListView.SelectedItem;

            if (item != null)
            {
                // Items of other types run nothing; only their selection is cleared.
                if (item is Core.Models.MenuItems.MenuItemModel view)
                {
                    MasterDetailView.ToggleClicked(sender, e);
                    // An item with a null or empty view-model name still calls ToggleClicked but
                    // runs no command.
                    if (!string.IsNullOrEmpty(view.ViewModel))
                        await view.Command.ExecuteAsync(view.ViewModel);
                }
                // Clearing lets the same item be picked again; the handler then runs once more
                // with a null item, which the check above skips.
                MenuListView.SelectedItem = null;
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            TapCount++;

            // Example: taps one and two only increment; the third makes TapCount 3, runs the
            // command and resets it to 0.
            if (TapCount > 2)
            {
                ViewModel.SecretMenuCommand.ExecuteAsync(null);
                MasterDetailView.ToggleClicked(this, null);
                TapCount = 0;
            }
        }
        #endregion

    }
}
