/*
 * Describes one menu entry: its title, optional left and right icons, the async command to run, a
 * view model name, font attributes and two line-style flags.
 */
using MvvmCross.Commands;
using Xamarin.Forms;

namespace ActivityManager.Core.Models.MenuItems
{
    public class MenuItemModel
    {
        /// <summary>
        /// By default the text is plain, there are no icons, the normal line is on and the thick
        /// line is off. Every value is stored as given, and no property raises change
        /// notifications.
        /// </summary>
        public MenuItemModel(string title, IMvxAsyncCommand<object> command, string viewModel, FontAttributes attributes = FontAttributes.None, FontAwesomeIcon leftIcon = FontAwesomeIcon.None, FontAwesomeIcon rightIcon = FontAwesomeIcon.None, bool normalLine = true, bool thickLine = false)
        {
            Title = title;
            LeftIcon = leftIcon;
            RightIcon = rightIcon;
            Command = command;
            ViewModel = viewModel;
            Attributes = attributes;
            NormalLine = normalLine;
            ThickLine = thickLine;
        }

        public string Title { get; set; }
        public FontAwesomeIcon LeftIcon { get; set; }
        public FontAwesomeIcon RightIcon { get; set; }
        public IMvxAsyncCommand<object> Command { get; set; }
        public string ViewModel { get; set; }
        public bool NormalLine { get; set; }
        public bool ThickLine { get; set; }

        public FontAttributes Attributes { get; set; }
    }
}
