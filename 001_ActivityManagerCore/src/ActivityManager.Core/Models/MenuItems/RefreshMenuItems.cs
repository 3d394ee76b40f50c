/*
 * MvvmCross messenger message that carries the selected view model name and menu option. The
 * sender is passed on to the MvxMessage base.
 */
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Xamarin.Forms;

namespace ActivityManager.Core.Models.MenuItems
{
    public class RefreshMenuItems : MvxMessage
    {
        public RefreshMenuItems(object sender) : base(sender)
        {
        }

        public string SelectedViewModel { get; set; }
        public MenuOptions SelectedMenu { get; set; }
    }
}
