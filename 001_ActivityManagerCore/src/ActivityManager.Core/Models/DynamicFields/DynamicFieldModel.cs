/*
 * Describes a configurable field whose value can be of any runtime type. Only Value raises a
 * change notice.
 */
namespace ActivityManager.Core.Models.DynamicFields
{
    /// <summary>A configurable field of a job's profile or of a question.</summary>
    public class DynamicFieldModel : BaseModel
    {
        /// <summary>
        /// Typed dynamic, so member calls on it are resolved at run time.
        /// </summary>
        private dynamic _value;

        public string Id { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
        public string LocalisationKey { get; set; }
        public string Binding { get; set; }
        /// <summary>
        /// Starts true, so a field shows unless it is hidden.
        /// </summary>
        public bool IsVisible { get; set; } = true;
        public bool Required { get; set; }

        public dynamic Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged();
            }
        }
    }
}
