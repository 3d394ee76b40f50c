/*
 * Gives models one shared way to tell bound views that a property changed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ActivityManager.Core.Models
{
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The compiler supplies the calling property's name, and the null check makes a call with
        /// no subscribers do nothing.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
