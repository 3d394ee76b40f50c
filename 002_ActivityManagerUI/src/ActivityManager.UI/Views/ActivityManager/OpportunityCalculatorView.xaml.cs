/*
 * Code-behind for a detail page that forwards stepper, slider and switch changes to commands on
 * its view model, reached through the typed ViewModel property. The stepper and the slider feed
 * the same vehicle-count command, with slider values snapped to steps first.
 */
using ActivityManager.Core.ViewModels;
using ActivityManager.UI.CustomControls;
using ActivityManager.UI.CustomControls.DynamicFields;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpportunityCalculatorView
    {
        /// <summary>
        /// Slider increment used for snapping; with 1, values round to whole numbers.
        /// </summary>
        private double _stepValue = 1;

        public OpportunityCalculatorView()
        {
            InitializeComponent();
        }

        private void OnStepperValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (sender is Stepper s)
            {
                ViewModel.AmountOfVehiclesCommand.ExecuteAsync(s.Value);
            }
        }

        private void OnSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            if(sender is Slider s)
            {
                // For example, a new value of 3.6 with step 1 rounds to 4. Setting the slider to 4
                // raises ValueChanged again, but 4 rounds to itself, so the value settles.
                var steps = Math.Round(e.NewValue / _stepValue);
                s.Value = steps * _stepValue;

                // Slides the label along with the thumb over 250 ms. With width 340 and maximum
                // 30, value 15 moves it 15 × 10 = 150 units.
                SeenPerMonthLabel.TranslateTo(s.Value * ((s.Width - 40) / s.Maximum), 0, 250, Easing.Linear);

                ViewModel.AmountOfVehiclesCommand.ExecuteAsync(s.Value);
            }
        }

        public new OpportunityCalculatorViewModel ViewModel
        {
            get
            {
                // A view model of any other type makes this cast throw InvalidCastException.
                return (OpportunityCalculatorViewModel)base.ViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }

        void PurchasePerSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (sender is Switch s)
            {
                ViewModel.TogglePurchasePerMonthCommand.ExecuteAsync(s.IsToggled);
            }
        }

        void ViewCell_SizeChanged(object sender, System.EventArgs e)
        {
            if (sender is ListView list)
            {
                double cellHeight = 0.0;
                cellHeight += list.Height;
                cellHeight += list.Margin.Top;
                cellHeight += list.Margin.Bottom;
            }
        }
    }
}
