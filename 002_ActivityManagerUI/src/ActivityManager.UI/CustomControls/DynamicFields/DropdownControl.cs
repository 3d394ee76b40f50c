/*
 * Puts a picker below the title label added by its base class. The picker's items, selection and
 * title are bound back to this control's own properties, so a page binds only to the control and
 * never to the picker.
 */
using System.Collections;
using ActivityManager.UI.CustomControls.Shared;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls.DynamicFields
{
    /// <summary>A dropdown: its title and a picker of its options (their Text); the chosen option's index in SelectedIndex.</summary>
    public class DropdownControl : DynamicFieldControl
    {
        public static readonly BindableProperty InputValuesProperty =
            BindableProperty.Create(nameof(InputValues), typeof(IList), typeof(DropdownControl), null);

        /// <summary>
        /// -1 is the picker's value for no selection; the binding is two-way, so the user's choice
        /// reaches the bound source.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(DropdownControl), -1, BindingMode.TwoWay);

        public static readonly BindableProperty TitleSizeProperty =
            BindableProperty.Create(nameof(TitleSize), typeof(double), typeof(DropdownControl), 14d);

        public DropdownControl()
        {
            // Each option must expose a Text property; the picker shows that value for the option.
            var picker = new CustomPicker { ItemDisplayBinding = new Binding("Text") };
            picker.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(InputValues), source: this));
            picker.SetBinding(Picker.SelectedIndexProperty, new Binding(nameof(SelectedIndex), BindingMode.TwoWay, source: this));
            // The inherited Title feeds both the base label and the picker's own title.
            picker.SetBinding(Picker.TitleProperty, new Binding(nameof(Title), source: this));
            Children.Add(picker);
        }

        public IList InputValues { get => (IList)GetValue(InputValuesProperty); set => SetValue(InputValuesProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        /// <summary>
        /// TitleSize is only stored; no view in this control binds to it.
        /// </summary>
        public double TitleSize { get => (double)GetValue(TitleSizeProperty); set => SetValue(TitleSizeProperty, value); }
    }
}
