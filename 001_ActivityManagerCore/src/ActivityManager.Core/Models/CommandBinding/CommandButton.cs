/*
 * Describes one page button: its icon, command, parameter and place. Value and Disabled raise
 * change notices, so the caption and enabled state can change after the button is shown.
 */
using System.Windows.Input;

namespace ActivityManager.Core.Models.CommandBinding
{
    /// <summary>A button of a page's action bar or footer.</summary>
    public class CommandButton : BaseModel
    {
        private string _value;
        private bool _disabled;

        public FontAwesomeIcon Icon { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        /// <summary>
        /// Icon, Command, CommandParameter and Location raise no notices, so changing them after
        /// binding does not update the view.
        /// </summary>
        public LocationEnum Location { get; set; }

        public string Value
        {
            get => _value;
            set { _value = value; OnPropertyChanged(); }
        }

        public bool Disabled
        {
            get => _disabled;
            set { _disabled = value; OnPropertyChanged(); }
        }
    }
}
