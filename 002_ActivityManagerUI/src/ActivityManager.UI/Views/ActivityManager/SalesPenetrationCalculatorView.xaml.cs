/*
 * Code-behind for a detail page bound to SalesPenetrationCalculatorViewModel that snaps slider
 * input to multiples of a step and passes the snapped value to the view model's vehicle-count
 * command.
 */
using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Detail, ViewModelType = typeof(SalesPenetrationCalculatorViewModel), Animated = true, NoHistory = false)]
    public partial class SalesPenetrationCalculatorView : MvxContentPage
    {
        private double _stepValue = 1;
        public SalesPenetrationCalculatorView()
        {
            InitializeComponent();
        }

        private void OnSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            var slider = (Slider)sender;
            if (slider != null)
            {
                // Rounds to the nearest step count, e.g. 3.6 with step 1 gives 4; Math.Round's
                // default midpoint rounding sends 2.5 to 2.
                var newStep = Math.Round(e.NewValue / _stepValue);
                slider.Value = newStep * _stepValue;
                ViewModel.AmountOfVehiclesCommand.ExecuteAsync(slider.Value);
            }
        }

        /// <summary>
        /// Hides the base property and casts it, so handlers reach the calculator's commands
        /// directly.
        /// </summary>
        public new SalesPenetrationCalculatorViewModel ViewModel
        {
            get { return (SalesPenetrationCalculatorViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
