/*
 * Drives a sales penetration calculator screen for the selected job. When the view appears it
 * fetches the dealer and that market's opportunity calculator data, sums the customer's rolling
 * sales and computes opportunity figures from a vehicle count. The count is read from the job's
 * Profile.NumberOfVehiclesRepaired field, passes through AmountOfVehiclesStepper into bound
 * properties, and is written back to that field by SaveJob. Saves come from the save button, from
 * the action bar timer completing and from the view disappearing, and a flag blocks overlapping
 * saves. Three visibility flags switch the template between a loading state, a no-data panel and
 * the results.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;
using System.Collections.ObjectModel;

using Serilog;
using Acr.UserDialogs;
using MvvmCross.Commands;

using ActivityManager.Core.Models;
using ActivityManager.Core.Helpers;
using ActivityManager.Core.Constants;
using ActivityManager.Core.Models.Dealer;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.DynamicFields;
using ActivityManager.Core.ViewModels.Base;
using ActivityManager.Core.Models.OpportunityCalculator;

namespace ActivityManager.Core.ViewModels
{
    public class SalesPenetrationCalculatorViewModel: ActivityBaseViewModel
    {
        /// <summary>
        /// Set for the duration of SaveJob so that a second save arriving from the button, the
        /// timer or the disappearing view is turned away and shows the fail toast.
        /// </summary>
        private bool _saving;
        private bool _actionBarTimerCompleted;
        private bool _actionBarTimerInit;

        public SalesPenetrationCalculatorViewModel()
        {
            // Both flags are true when the neighbouring view model name is empty, and they feed
            // the Disabled property of the left and right navigation buttons, so an empty name
            // greys that arrow out.
            var hasNextViewModel = string.IsNullOrEmpty(MenuViewModel.NextViewModel);
            var hasPreviousViewModel = string.IsNullOrEmpty(MenuViewModel.PreviousViewModel);

            AmountOfVehiclesCommand = new MvxAsyncCommand<double>(AmountOfVehiclesStepper);
            SaveCommand = new MvxAsyncCommand<object>(SaveJob);

            // The centre plus button has no command and is always disabled; only the navigation,
            // save and submit buttons act.
            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton { Location = LocationEnum.Left, Icon = FontAwesomeIcon.AngleLeft, Command = MenuViewModel.NavigateCommand, CommandParameter = MenuViewModel.PreviousViewModel, Disabled = hasPreviousViewModel },
                new CommandButton { Location = LocationEnum.MidLeft, Icon = FontAwesomeIcon.Save, Command = SaveCommand },
                new CommandButton { Location = LocationEnum.Center, Icon = FontAwesomeIcon.Plus, Disabled = true },
                new CommandButton { Location = LocationEnum.MidRight, Icon = FontAwesomeIcon.Submit, Command = SubmitCommand },
                new CommandButton { Location = LocationEnum.Right, Command = MenuViewModel.NavigateCommand, CommandParameter = MenuViewModel.NextViewModel, Icon = FontAwesomeIcon.AngleRight, Disabled = hasNextViewModel }
            };
        }

        public bool ActionBarTimerCompleted
        {
            get => _actionBarTimerCompleted;
            // This setter raises no property change. Setting it to true starts a background save
            // with argument false, so no success toast appears; the Task.Run result is not
            // awaited.
            set
            {
                _actionBarTimerCompleted = value;

                if (value)
                {
                    Task.Run(async () => await SaveCommand.ExecuteAsync(false)).ConfigureAwait(false);
                }
            }
        }
        public bool ActionBarTimerInit
        {
            get => _actionBarTimerInit;
            set
            {
                _actionBarTimerInit = value;
                RaisePropertyChanged(() => ActionBarTimerInit);
            }
        }

        /// <summary>
        /// The toasts are built here, before the job check, because SaveJob may show either of them
        /// later, including from ViewDisappearing.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            UserDialogs.Instance.ShowLoading(WorkingTranslated);

            SuccessToast = new ToastConfig(PageSavedTranslated);
            SuccessToast.SetBackgroundColor(ColorConstants.ToastSuccess);
            SuccessToast.Position = ToastPosition.Top;
            SuccessToast.SetDuration(1000);

            FailToast = new ToastConfig(ErrorSavingPageTranslated);
            FailToast.SetBackgroundColor(ColorConstants.ToastFail);
            FailToast.Position = ToastPosition.Top;

            ActionBarTimerInit = true;

            // Starts in the loading state with both sales panels hidden; UpdateList picks the
            // final panel.
            LoadingVisible = true;
            NoRollingSalesVisible = false;
            RollingSalesVisible = false;

            // Returning here leaves LoadingVisible true and both sales panels hidden, since
            // UpdateList never runs.
            if (SelectedJob == null)
            {
                Log.Error("Failed getting the selected job");
                UserDialogs.Instance.HideLoading();
                return;
            }

            await UpdateList();

            UserDialogs.Instance.HideLoading();
        }
        /// <summary>
        /// A save on leaving is skipped only when ShouldSave has been cleared elsewhere. The flag
        /// is then reset to true so the next departure saves again. Passing false suppresses the
        /// success toast.
        /// </summary>
        public override async void ViewDisappearing()
        {
            base.ViewDisappearing();

            if(ShouldSave)
            {
                await SaveJob(false);
            }

            ShouldSave = true;
        }

        /// <summary>
        /// Collects all reasons the calculator cannot be shown, logging each, before deciding
        /// visibility. It then computes the figures and attaches the model to the job. A timeout or
        /// any other exception also ends with the no-data panel shown.
        /// </summary>
        private async Task UpdateList()
        {
            bool viewVisible = true;

            try
            {
                // Get dealer
                DealerModel dealer = await AsyncHelpers.TimeoutAfter(_apiService.GetDealer(SelectedJob.Dealer.DealerId), new TimeSpan(0, 1, 0));
                // A missing dealer does not stop the rolling sales check, so both problems are
                // logged in one pass.
                if (dealer == null)
                {
                    Log.Information("Opportunity Calculator can't find that dealerId: {0}", SelectedJob.Dealer.DealerId);
                    viewVisible = false;
                }

                // Check dealerId/customerId set contains rolling sales data
                var rollingSales = SelectedJob.Customer.RollingSales;
                // A null Customer throws here and lands in the general catch, which hides the
                // results.
                if (rollingSales == null || !rollingSales.Any())
                {
                    Log.Information("Opportunity Calculator has no rolling sales data for that dealership / customer combo: {0} / {1}", SelectedJob.Dealer.DealerId, SelectedJob.Customer.CustomerId);
                    viewVisible = false;
                }

                // Get data (if found)
                OpportunityCalculatorModel data = dealer != null ? await _apiService.GetOpportunityCalculator(dealer.MarketId) : null;

                if(dealer != null && data == null)
                {
                    Log.Information("Opportunity Calculator has no data for that market: {0}", dealer.MarketId);
                    viewVisible = false;
                }

                // If not data found, set visibility and clear
                if (!viewVisible)
                {
                    RollingSalesVisible = viewVisible;
                    NoRollingSalesVisible = !viewVisible;

                    LoadingVisible = false;

                    return;
                }

                data.CustomerId = SelectedJob.Customer.CustomerId;
                data.DealershipId = dealer.DealerId;

                // Example: two rolling sales rows with TwelveMonths 400 and 600 give an
                // ActualYearValue of 1000; the monthly total is summed the same way.
                data.ActualMonthValue = rollingSales.Sum(x => x.OneMonth);
                data.ActualYearValue = rollingSales.Sum(x => x.TwelveMonths);

                // These three values must be set before AmountOfVehiclesStepper runs below, since
                // it reads them. Otherwise the figures would be computed from the previous job's
                // values or from zeros.
                VehicleAnnualPartsConsumptionValue = data.VehicleAnnualPartsConsumption;
                AverageAnnualWorkshopVisitsValue = data.AverageAnnualWorkshopVisits;

                ActualYearValue = data.ActualYearValue;

                if (SelectedJob.ProfileData.Exists(x => x.Id == "Profile.NumberOfVehiclesRepaired"))
                {
                    DynamicFieldModel profileData = SelectedJob.ProfileData.Find(x => x.Id == "Profile.NumberOfVehiclesRepaired");

                    if (profileData != null)
                    {
                        // If the stored value does not parse as a number, the stepper is not run
                        // and AmountOfVehicles keeps its previous value.
                        if (double.TryParse((string)profileData.Value, out double amountVehicles))
                        {
                            // If set, use the set value for numeric counter and calculations
                            await AmountOfVehiclesStepper(amountVehicles);
                            // Kept separately from AmountOfVehicles, which the stepper command
                            // changes as the user edits.
                            DefaultAmountOfVehicles = amountVehicles;
                        }
                    }
                }

                // Update job
                await UpdateJobOpportunityCalculator(data);
            }
            catch (TimeoutException)
            {
                Log.Error("Opportunity Calculator UpdateUI timed out");
                viewVisible = false;
            }
            catch (Exception e)
            {
                Log.Error("Opportunity Calculator UpdateUI failed: {0}", e.Message);
                viewVisible = false;
            }

            RollingSalesVisible = viewVisible;
            NoRollingSalesVisible = !viewVisible;
            LoadingVisible = false;
        }
        /// <summary>
        /// Replaces the job's calculator model and persists the whole job through _sharedVariables.
        /// UpdateList awaits this, so the job is stored before the loading state is cleared.
        /// </summary>
        public async Task UpdateJobOpportunityCalculator(OpportunityCalculatorModel model)
        {
            // Set submitted job Opportunity Calculator field
            SelectedJob.OpportunityCalculator = model;
            // Update submitted job
            await _sharedVariables.UpdateJob(SelectedJob);
        }

        /// <summary>
        /// arg is false when the save comes from the timer or from the view disappearing, and the
        /// toast is then skipped. Any other value, including the button's parameter, shows the
        /// success toast.
        /// </summary>
        private async Task SaveJob(object arg)
        {
            if (SelectedJob != null && !_saving)
            {
                _saving = true;

                // Check for profile object
                if (SelectedJob.ProfileData != null)
                {
                    // Upserts the vehicle count into the profile: the existing field is updated in
                    // place, otherwise a TEXT field bound to AmountOfVehicles is appended. When
                    // ProfileData is null, no count is stored, but the job is still saved.
                    DynamicFieldModel profileData = SelectedJob.ProfileData.Find(x => x.Id == "Profile.NumberOfVehiclesRepaired");

                    if(profileData != null)
                    {
                        // Update the field
                        profileData.Value = AmountOfVehicles.ToString();
                    }
                    else
                    {
                        SelectedJob.ProfileData.Add(new DynamicFieldModel()
                        {
                            Id = "Profile.NumberOfVehiclesRepaired",
                            Value = AmountOfVehicles.ToString(),
                            Type = "TEXT",
                            Binding = "AmountOfVehicles"
                        });
                    }
                }

                await _sharedVariables.UpdateJob(SelectedJob);
                // Runs after the local UpdateJob has finished, so the server save works from the
                // job with the updated profile field.
                ServerSave("SalesPenetrationCalculatorViewModel: SaveJob");

                _saving = false;

                if (arg is bool show && !show)
                    return;

                UserDialogs.Instance.Toast(SuccessToast);
            }
            else
            {
                // Reached when no job is selected or a save is already running; a save that is
                // turned away still shows the fail toast.
                UserDialogs.Instance.Toast(FailToast);
            }
        }

        public IMvxAsyncCommand<double> AmountOfVehiclesCommand { get; private set; }
        public IMvxAsyncCommand<object> SaveCommand { get; private set; }

        // Template variables
        private bool loadingVisible;
        /// <summary>
        /// Each template property below assigns its backing field and raises a change notification
        /// on every set, even when the value is unchanged.
        /// </summary>
        public bool LoadingVisible
        {
            get => loadingVisible;
            set
            {
                loadingVisible = value;
                RaisePropertyChanged(() => LoadingVisible);
            }
        }

        private bool noRollingSalesVisible;
        public bool NoRollingSalesVisible
        {
            get => noRollingSalesVisible;
            set
            {
                noRollingSalesVisible = value;
                RaisePropertyChanged(() => NoRollingSalesVisible);
            }
        }

        private bool rollingSalesVisible;
        public bool RollingSalesVisible
        {
            get => rollingSalesVisible;
            set
            {
                rollingSalesVisible = value;
                RaisePropertyChanged(() => RollingSalesVisible);
            }
        }

        private bool scrollBack;
        public bool ScrollBack
        {
            get => scrollBack;
            set
            {
                scrollBack = value;
                RaisePropertyChanged(() => ScrollBack);
            }
        }

        private double _actualYear;
        public double ActualYearValue
        {
            get => _actualYear;
            set
            {
                _actualYear = value;
                RaisePropertyChanged(() => ActualYearValue);
            }
        }

        private double amountOfVehicles;
        public double AmountOfVehicles
        {
            get => amountOfVehicles;
            set
            {
                amountOfVehicles = value;
                RaisePropertyChanged(() => AmountOfVehicles);
            }
        }

        private double amountOfVehiclesPerYear;
        public double AmountOfVehiclesPerYear
        {
            get => amountOfVehiclesPerYear;
            set
            {
                amountOfVehiclesPerYear = value;
                RaisePropertyChanged(() => AmountOfVehiclesPerYear);
            }
        }

        private double defaultAmountOfVehicles;
        public double DefaultAmountOfVehicles
        {
            get => defaultAmountOfVehicles;
            set
            {
                defaultAmountOfVehicles = value;
                RaisePropertyChanged(() => DefaultAmountOfVehicles);
            }
        }

        private double overallPurchaseLoyalty;
        public double OverallPurchaseLoyalty
        {
            get => overallPurchaseLoyalty;
            set
            {
                overallPurchaseLoyalty = value;
                RaisePropertyChanged(() => OverallPurchaseLoyalty);
            }
        }

        private double vehicleAnnualPartsConsumptionValue;
        public double VehicleAnnualPartsConsumptionValue
        {
            get => vehicleAnnualPartsConsumptionValue;
            set
            {
                vehicleAnnualPartsConsumptionValue = value;
                RaisePropertyChanged(() => VehicleAnnualPartsConsumptionValue);
            }
        }

        private double averageAnnualWorkshopVisitsValue;
        public double AverageAnnualWorkshopVisitsValue
        {
            get => averageAnnualWorkshopVisitsValue;
            set
            {
                averageAnnualWorkshopVisitsValue = value;
                RaisePropertyChanged(() => AverageAnnualWorkshopVisitsValue);
            }
        }

        private double residualOpportunity;
        public double ResidualOpportunity
        {
            get => residualOpportunity;
            set
            {
                residualOpportunity = value;
                RaisePropertyChanged(() => ResidualOpportunity);
            }
        }

        private double totalOpportunityMonthly;
        public double TotalOpportunityMonthly
        {
            get => totalOpportunityMonthly;
            set
            {
                totalOpportunityMonthly = value;
                RaisePropertyChanged(() => TotalOpportunityMonthly);
            }
        }

        private double totalOpportunityYearly;
        public double TotalOpportunityYearly
        {
            get => totalOpportunityYearly;
            set
            {
                totalOpportunityYearly = value;
                RaisePropertyChanged(() => TotalOpportunityYearly);
            }
        }

        /// <summary>
        /// Recomputes every derived figure from a vehicle count, in order, because each line reads
        /// the property set by the line before it. Example: 10 vehicles, parts consumption 600, 3
        /// workshop visits and an actual year of 1000 give 120 per year, a monthly total of 600 ×
        /// 10 / 3 = 2000, a yearly total of 24000, a residual of 23000 and a loyalty of 1000 /
        /// 24000 × 100 ≈ 4.17.
        /// </summary>
        private Task AmountOfVehiclesStepper(double arg)
        {
            AmountOfVehicles = arg;
            AmountOfVehiclesPerYear = (AmountOfVehicles * 12).FiniteOrDefault();
            // AmountOfVehiclesPerYear / 12 equals AmountOfVehicles again. Zero workshop visits
            // makes this double division non-finite, and that result is handed to FiniteOrDefault.
            TotalOpportunityMonthly = ((VehicleAnnualPartsConsumptionValue * (AmountOfVehiclesPerYear / 12)) / AverageAnnualWorkshopVisitsValue).FiniteOrDefault();
            TotalOpportunityYearly = (TotalOpportunityMonthly * 12).FiniteOrDefault();
            ResidualOpportunity = (TotalOpportunityYearly - ActualYearValue).FiniteOrDefault();
            // A zero yearly total makes this division non-finite as well, and the result likewise
            // passes through FiniteOrDefault.
            OverallPurchaseLoyalty = ((ActualYearValue / TotalOpportunityYearly) * 100.0D).FiniteOrDefault();

            return Task.CompletedTask;
        }
    }
}
