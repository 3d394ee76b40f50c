/*
 * Code-behind for the next appointment page: it loads the XAML, exposes the view model with its
 * own type, and forwards the booking switch to the view model's command.
 */
using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using Xamarin.Forms;

namespace ActivityManager.UI.Views
{
    /// <summary>The next appointment: booked or not, its date, times and agenda points.</summary>
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, NoHistory = false)]
    public partial class NextAppointmentView
    {
        public NextAppointmentView()
        {
            InitializeComponent();
        }

        public new NextAppointmentViewModel ViewModel
        {
            get => (NextAppointmentViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        private async void BookingSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // Runs the command only when the switch differs from BookingNextAppointment, so a
            // toggle caused by the view model setting that flag does not run the command a second
            // time.
            if (e.Value != ViewModel.BookingNextAppointment)
                await ViewModel.ToggleAppointmentCommand.ExecuteAsync(e.Value);
        }
    }
}
