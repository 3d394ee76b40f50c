/*
 * Replaces all of its children with one view for each visible field each time a new FieldList is
 * assigned.
 */
using System.Collections.Generic;
using ActivityManager.Core.Models.DynamicFields;
using Xamarin.Forms;

namespace ActivityManager.UI.CustomControls.DynamicFields
{
    /// <summary>Stacks a control for each field of FieldList, as ExtendedBuildView makes them.</summary>
    public class ExtendedDynamicStackLayoutControl : StackLayout
    {
        public static readonly BindableProperty FieldListProperty =
            BindableProperty.Create(nameof(FieldList), typeof(IEnumerable<DynamicFieldModel>), typeof(ExtendedDynamicStackLayoutControl), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((ExtendedDynamicStackLayoutControl)bindable).Build());

        public IEnumerable<DynamicFieldModel> FieldList { get => (IEnumerable<DynamicFieldModel>)GetValue(FieldListProperty); set => SetValue(FieldListProperty, value); }

        /// <summary>
        /// Clears and rebuilds everything, so changes made inside the same collection do not show
        /// until a new collection is assigned; a null list leaves the layout empty.
        /// </summary>
        private void Build()
        {
            Children.Clear();
            foreach (var field in FieldList ?? new List<DynamicFieldModel>())
            {
                // Hidden fields are skipped before GenerateField runs, and a null view from
                // GenerateField is skipped as well.
                var view = field.IsVisible ? ExtendedBuildView.GenerateField(field) : null;
                if (view != null)
                    Children.Add(view);
            }
        }
    }
}
