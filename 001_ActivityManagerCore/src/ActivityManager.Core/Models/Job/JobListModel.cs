/*
 * Carries one job row with its time, place, agenda, sync state, chart data and the commands its
 * buttons use. The display strings are computed on each read. CircleColor, ChartData and
 * SubmitAttachmentsBtnVisible raise change notices, and the ChartData setter also refreshes
 * ShowChart, which depends on it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ActivityManager.Core.Models.Agenda;
using ActivityManager.Core.Models.Common;
using ActivityManager.Core.Models.Company;
using Microcharts;
using Xamarin.Forms;

namespace ActivityManager.Core.Models.Job
{
    /// <summary>A job as the tasks and submitted lists show it.</summary>
    public class JobListModel : BaseModel
    {
        private Color circleColor;
        private List<ChartEntry> chartData;
        private bool submitAttachmentsBtnVisible;

        public int JobId { get; set; }
        public Guid? OfflineAppointmentId { get; set; }
        public int Type { get; set; }
        public DateTime Date { get; set; }
        public TimeRangeModel AppointmentTime { get; set; }
        /// <summary>
        /// Pads each part to two digits: start 9:05 and end 10:30 give "09:05 - 10:30". A null
        /// range gives an empty string.
        /// </summary>
        public string AppointmentTimeString => AppointmentTime == null ? string.Empty
            : $"{AppointmentTime.StartHour:00}:{AppointmentTime.StartMinute:00} - {AppointmentTime.EndHour:00}:{AppointmentTime.EndMinute:00}";
        public string ActivityName { get; set; }
        public CompanyModel Company { get; set; }
        public Customer.CustomerModel Customer { get; set; }
        public Dealer.DealerModel Dealer { get; set; }
        /// <summary>
        /// Uses the first name that is not null: the customer's company name, then the dealer's
        /// name, then the company's name. A customer whose CompanyName is null falls through to the
        /// dealer as well.
        /// </summary>
        public string AppointmentPlace => Customer?.CompanyName ?? Dealer?.DealerName ?? Company?.CompanyName;
        /// <summary>
        /// False for a null list or an empty one, so an empty chart stays hidden.
        /// </summary>
        public bool ShowChart => ChartData != null && ChartData.Count > 0;
        public List<AgendaModel> Agenda { get; set; }
        public bool IsSynced { get; set; }
        public bool RePush { get; set; }
        public DateTime? Pushed { get; set; }
        /// <summary>Submitted: green once the server holds it, orange while it is on the device only.</summary>
        public Color JobState => IsSynced ? Color.Green : Color.Orange;
        /// <summary>
        /// Converts Pushed to local time before formatting as day, short month, year, hours and
        /// minutes; a job never pushed gives an empty string.
        /// </summary>
        public string SubmittedDateTimeString => Pushed?.ToLocalTime().ToString("dd MMM yyyy HH:mm") ?? string.Empty;
        /// <summary>
        /// Raises no notice, so setting it after the row is shown does not update the view.
        /// </summary>
        public double ChartMaxValue { get; set; }

        public Color CircleColor
        {
            get => circleColor;
            set { circleColor = value; OnPropertyChanged(); }
        }

        public List<ChartEntry> ChartData
        {
            get => chartData;
            // ShowChart is computed from ChartData, so it needs its own notice; without it the
            // chart's visibility would not follow the data.
            set { chartData = value; OnPropertyChanged(); OnPropertyChanged(nameof(ShowChart)); }
        }

        public bool SubmitAttachmentsBtnVisible
        {
            get => submitAttachmentsBtnVisible;
            set { submitAttachmentsBtnVisible = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Commands are set by the page that builds the row and raise no notices.
        /// </summary>
        public ICommand SubmitCommand { get; set; }
        public ICommand SubmitAttachmentsCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
    }
}
