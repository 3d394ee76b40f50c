/*
 * Defines a dropdown and its options, each option holding a key, text and localisation key.
 */
using System.Collections.Generic;
using ActivityManager.Core.Validation;

namespace ActivityManager.Core.Models.Dropdown
{
    /// <summary>An option of a question's dropdown.</summary>
    public class DropdownConfigurationModel
    {
        public string Key { get; set; }
        public string Text { get; set; }
        public string LocalisationKey { get; set; }
    }

    /// <summary>The dropdown a failed question may show.</summary>
    public class DropdownModel
    {
        public string Title { get; set; }
        public string LocalisationKey { get; set; }
        public bool Visible { get; set; }
        public VisibleOn VisibleOn { get; set; }
        public List<DropdownConfigurationModel> Options { get; set; }
        /// <summary>
        /// Wraps the chosen option for validation and stays null until set.
        /// </summary>
        public ValidatableObject<DropdownConfigurationModel> Value { get; set; }
        /// <summary>
        /// -1 marks that nothing is selected; a valid choice is an index into Options.
        /// </summary>
        public int SelectedIndex { get; set; } = -1;
    }
}
