/*
 * Drives a screen that compares a customer's actual parts purchases with their estimated
 * potential, broken down by product category. When the view appears, it loads translated labels
 * and then calls UpdateList. UpdateList fetches the dealer, the customer's rolling sales and the
 * market's calculator data, builds one presentation item per category, stores the model on the
 * selected job and groups the items into tabs. The vehicle count then flows through
 * AmountOfVehiclesStepper, which recomputes the potential, the overall loyalty, the monthly or
 * annual display values and each item's figures. SaveJob writes that count back into the job's
 * profile data, guarded by a flag so saves do not overlap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using Serilog;
using ActivityManager.Core.Constants;
using ActivityManager.Core.Helpers;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.Dealer;
using ActivityManager.Core.Models.DynamicFields;
using ActivityManager.Core.Models.OpportunityCalculator;
using ActivityManager.Core.ViewModels.Base;

namespace ActivityManager.Core.ViewModels
{
    public class OpportunityCalculatorViewModel : ActivityBaseViewModel
    {
        /// <summary>
        /// The item most recently expanded by ShowOrHideItems, so it can be collapsed when another
        /// one is picked; UpdateList resets it to null because a new list holds new item instances.
        /// </summary>
        private OpportunityCalculatorPresentationModel _oldItem;
		/// <summary>
		/// Guard that stops SaveJob from running again while one save is still awaiting UpdateJob;
		/// a call made during that time gets the fail toast instead.
		/// </summary>
		private bool _saving;
		private bool _actionBarTimerCompleted;
		private bool _actionBarTimerInit;

		// Tab vars
		private int _positionSelected;
		private IEnumerable<string> _tabButtons;
		/// <summary>
		/// Holds a deferred LINQ query built in UpdateList, not a materialised list, so each
		/// enumeration regroups the items and creates new ObservableGroup instances.
		/// </summary>
		private IEnumerable<ObservableGroup<string, OpportunityCalculatorPresentationModel>> productGroupList;

        public OpportunityCalculatorViewModel() : base()
        {
            // The previous and next buttons are disabled when the menu has no neighbouring view
            // model to navigate to.
            var shouldDisableNextButton = string.IsNullOrEmpty(MenuViewModel.NextViewModel);
            var shouldDisablePreviousButton = string.IsNullOrEmpty(MenuViewModel.PreviousViewModel);
			TogglePurchasePerMonthCommand = new MvxAsyncCommand<bool>(TogglePurchasePerMonth);
			AmountOfVehiclesCommand = new MvxAsyncCommand<double>(AmountOfVehiclesStepper);
            SaveCommand = new MvxAsyncCommand<object>(SaveJob);

			// Five bottom buttons ordered left to right; the centre one has no command and is
			// always disabled, and the save button passes no parameter, so SaveJob receives null
			// and shows the success toast.
			BottomButtons = new ObservableCollection<CommandButton>
			{
                new CommandButton { Location = LocationEnum.Left, Icon = FontAwesomeIcon.AngleLeft, Command = MenuViewModel.NavigateCommand, CommandParameter = MenuViewModel.PreviousViewModel, Disabled = shouldDisablePreviousButton },
                new CommandButton { Location = LocationEnum.MidLeft, Icon = FontAwesomeIcon.Save, Command = SaveCommand },
                new CommandButton { Location = LocationEnum.Center, Icon = FontAwesomeIcon.Plus, Disabled = true },
                new CommandButton { Location = LocationEnum.MidRight, Icon = FontAwesomeIcon.Submit, Command = SubmitCommand },
                new CommandButton { Location = LocationEnum.Right, Command = MenuViewModel.NavigateCommand, CommandParameter = MenuViewModel.NextViewModel, Icon = FontAwesomeIcon.AngleRight, Disabled = shouldDisableNextButton }
			};
		}

		/// <summary>
		/// The order of steps matters: labels are translated before SetPurchasePer reads them, and
		/// the monthly toggle is set before PurchasePerString is computed.
		/// </summary>
		public override async void ViewAppearing()
		{
			base.ViewAppearing();
			UserDialogs.Instance.ShowLoading(WorkingTranslated);
			//TranslatedConstants start
			PurchasesMonthlyTranslated = await _translationService.GetString("PurchasesMonthly", "Purchases monthly").ConfigureAwait(false);
			PurchasesAnnuallyTranslated = await _translationService.GetString("PurchasesAnnually", "Purchases annually").ConfigureAwait(false);
			VehiclesSeenPerMonthTranslated = await _translationService.GetString("VehiclesSeenPerMonth", "Vehicles seen per month").ConfigureAwait(false);
			AvePartsValuePerVehicleInParcTranslated = await _translationService.GetString("AvgPartsValuePerVehicleInParc", "Avg parts value per vehicle in parc includes mechanical and body").ConfigureAwait(false);
			PurchaseLoyaltyTranslated = await _translationService.GetString("PurchaseLoyalty", "Purchase Loyality").ConfigureAwait(false);
			//TranslatedConstants end

			SuccessToast = new ToastConfig(PageSavedTranslated);
            SuccessToast.SetBackgroundColor((System.Drawing.Color)ColorConstants.ToastSuccess);
            SuccessToast.Position = ToastPosition.Bottom;
			SuccessToast.SetDuration(1000);

            // Both toasts use texts from the base class, are shown at the bottom for 1000 ms, and
            // are used by SaveJob for success and failure.
            FailToast = new ToastConfig(ErrorSavingPageTranslated);
            FailToast.SetBackgroundColor((System.Drawing.Color)ColorConstants.ToastFail);
			FailToast.Position = ToastPosition.Bottom;
			FailToast.SetDuration(1000);

            // Set to true each time the view shows, which raises a change notification to the
            // bound view.
            ActionBarTimerInit = true;
			LoadingVisible = true;
			NoRollingSalesVisible = false;
			// Both result panels stay hidden while loading; UpdateList sets them again on every
			// exit path.
			RollingSalesVisible = false;

			PurchasePerMonthToggle = true;
			PurchasePerString = SetPurchasePer();

            if (SelectedJob is null)
            {
                Log.Error("Failed getting the selected job");
            }
            else
            {
                // Without a selected job the list is never loaded, so the result panels stay
                // hidden and only the loading dialog is dismissed.
                await UpdateList();
            }

			UserDialogs.Instance.HideLoading();
		}

        public override async void ViewDisappearing()
        {
            base.ViewDisappearing();
            // The shown list is cleared first; SaveJob reads AmountOfVehicles rather than this
            // list, so the save below is not affected.
            DisplayedOpportunityCalculatorList = new ObservableCollection<OpportunityCalculatorPresentationModel>();
			if (ShouldSave)
			{
				await SaveJob(false);
			}
			// ShouldSave is set back to true after each disappearance, so the next one saves by
			// default unless other code turns it off again.
			ShouldSave = true;
        }

        #region Properties

		/// <summary>
		/// Setting this to true starts SaveCommand on a thread-pool task with false, so the job is
		/// saved without a success toast; the setter does not wait for the save and raises no
		/// change notification.
		/// </summary>
		public bool ActionBarTimerCompleted
		{
			get => _actionBarTimerCompleted;
			set
			{
				_actionBarTimerCompleted = value;
				if (value)
				{
					Task.Run(async () => {
						await SaveCommand.ExecuteAsync(false);
					}).ConfigureAwait(false);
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
        /// Each early exit and the final block set NoRollingSalesVisible from the current
        /// DisplayedOpportunityCalculatorList, so an earlier, non-empty list keeps the results
        /// panel shown even when this load finds nothing new.
        /// </summary>
        private async Task UpdateList()
        {
            var itemList = new ObservableCollection<OpportunityCalculatorPresentationModel>();

            try
            {
                // The dealer lookup is cut off after one minute; a TimeoutException is caught
                // below, and control then falls through to the final visibility update without a
                // return.
                var dealer = await AsyncHelpers.TimeoutAfter(_apiService.GetDealer(SelectedJob.Dealer.DealerId), new TimeSpan(0, 1, 0));

                if (dealer == null)
                {
                    Log.Information("Opportunity Calculator can't find that dealer");
                    // This pattern repeats at each early exit: the no-data panel is shown only if
                    // no items are already displayed, and the results panel always takes the
                    // opposite value.
                    NoRollingSalesVisible = !(DisplayedOpportunityCalculatorList is { Count: > 0 });
                    RollingSalesVisible = !NoRollingSalesVisible;
                    LoadingVisible = false;
                    return;
                }
                
                var rollingSales = SelectedJob.Customer.RollingSales;

                if (rollingSales == null)
                {
                    Log.Information("Opportunity Calculator has no rolling sales data for that customer");
                    NoRollingSalesVisible = !(DisplayedOpportunityCalculatorList is { Count: > 0 });
                    RollingSalesVisible = !NoRollingSalesVisible;
                    LoadingVisible = false;
                    return;
                }

                // Calculator data depends on the dealer's market, not on the customer; customer
                // and dealer ids are then stamped onto the returned model before it is stored.
                var data = await _apiService.GetOpportunityCalculator(dealer.MarketId);

                if (data == null)
                {
                    Log.Information("Opportunity Calculator has no data for that market");
                    NoRollingSalesVisible = !(DisplayedOpportunityCalculatorList is { Count: > 0 });
                    RollingSalesVisible = !NoRollingSalesVisible;
                    LoadingVisible = false;
                    return;
                }

                data.CustomerId = SelectedJob.Customer.CustomerId;
                data.DealershipId = dealer.DealerId;

                // The header totals add up all rolling sales rows; for example, rows with OneMonth
                // values of 200 and 300 give ActualMonthValue 500.
                data.ActualMonthValue = rollingSales.Sum(x => x.OneMonth);
                data.ActualYearValue = rollingSales.Sum(x => x.TwelveMonths);

                AveragePartsValue = data.AveragePartsValue;
                ActualMonthValue = data.ActualMonthValue;
                ActualYearValue = data.ActualYearValue;

                foreach (var model in data.Items)
                {
                    string rollingSalesKey = MapOpportunityToRollingSalesKey(model.Description);
                    // Rolling sales product names use different spellings from the calculator
                    // descriptions, so the key is mapped first; a category with no matching row
                    // gets an actual yearly value of 0.
                    model.ActualPartsPurchasesPerYearValue = rollingSales.Find(x => x.Product == rollingSalesKey) != null ? rollingSales.Find(x => x.Product == rollingSalesKey).TwelveMonths : 0;

                    // The label is localised, but the raw model description is still the one used
                    // for the rolling sales lookup above; each item starts with a white colour and
                    // carries its product group for tab grouping.
                    var item = new OpportunityCalculatorPresentationModel(
                                                       await LocaliseDescription(model.Description),
                                                       model.AverageVehiclesPerMonthPercent,
                                                       model.AveragePartsValuePerJob,
                                                       data.AveragePartsValue,
                                                       model.ActualPartsPurchasesPerYearValue,
                                                       Color.White,
                                                       model.ProductGroup,
                                                       model.Icon
                                                      );

                    itemList.Add(item);
                }

                // The computed model is attached to the job and persisted before the UI lists are
                // replaced.
                await UpdateJobOpportunityCalculator(data);

                DisplayedOpportunityCalculatorList = itemList;
                _oldItem = null;
				// The items are grouped by ProductGroup in first-seen order, and each group
				// becomes one tab whose key is the tab button label.
				IEnumerable<ObservableGroup<string, OpportunityCalculatorPresentationModel>> groupList = itemList.GroupBy(item => item.ProductGroup).Select(itemGroup => new ObservableGroup<string, OpportunityCalculatorPresentationModel>(itemGroup.Key, itemGroup));
				if (groupList != null && groupList.Any())
				{
					ProductGroupList = groupList;
					// The first group fills the visible list, which matches the tab position when
					// PositionSelected is still 0.
					PresentationList = new ObservableCollection<OpportunityCalculatorPresentationModel>(groupList.FirstOrDefault());
					TabButtons = groupList.Select(x => x.Key);
					// Per-item figures and the potential are only computed here when the job's
					// profile holds a stored vehicle count; without one, AmountOfVehicles keeps
					// its previous value and the items stay uncalculated until the stepper command
					// runs.
					if (SelectedJob.ProfileData.Exists(x => x.Id == "Profile.NumberOfVehiclesRepaired"))
					{
						var profileData = SelectedJob.ProfileData.Find(x => x.Id == "Profile.NumberOfVehiclesRepaired");
						if (profileData != null)
						{
							// The profile value must be a string here; any other type makes the
							// cast throw, which lands in the general catch and shows the no-data
							// panel.
							if (double.TryParse((string)profileData.Value, out double amountVehicles))
							{
								// The stepper runs before DefaultAmountOfVehicles is set, so every
								// derived value is already up to date when the default changes.
								await AmountOfVehiclesStepper(amountVehicles);
								DefaultAmountOfVehicles = amountVehicles;
							}
						}
					}
				}
            }
            catch (TimeoutException)
            {
				Log.Information("Opportunity Calculator timed out");
			}
            catch (Exception)
            {
                // Any other failure shows the no-data panel no matter what list is currently
                // displayed, then returns early.
                Log.Information("Opportunity Calculator failed");
                NoRollingSalesVisible = true;
                RollingSalesVisible = !NoRollingSalesVisible;
                LoadingVisible = false;
                return;
            }

            NoRollingSalesVisible = !(DisplayedOpportunityCalculatorList is { Count: > 0 });
            RollingSalesVisible = !NoRollingSalesVisible;
            LoadingVisible = false;

        }

		/// <summary>
		/// Only a changed index rebuilds PresentationList; the index must be within the number of
		/// groups, because ElementAt re-runs the grouping query and throws when the index is out of
		/// range or ProductGroupList is null.
		/// </summary>
		public int PositionSelected
		{
			get => _positionSelected;
			set
			{
				if (_positionSelected != value)
				{
					_positionSelected = value;
					RaisePropertyChanged(() => PositionSelected);
					var group = ProductGroupList.ElementAt(PositionSelected);
					PresentationList = new ObservableCollection<OpportunityCalculatorPresentationModel>(group);
				}
			}
		}

		public IEnumerable<string> TabButtons
		{
			get => _tabButtons;
			set
			{
				_tabButtons = value;
				RaisePropertyChanged(() => TabButtons);
			}
		}

        /// <summary>
        /// Turns a calculator description into the product name used in rolling sales, for example
        /// "Cooling and Heating" becomes "Cooling &amp; Heating"; descriptions with no case, such
        /// as "Braking", pass through unchanged.
        /// </summary>
        private string MapOpportunityToRollingSalesKey(string description)
        {
            switch(description)
            {
                case "Belts and Tensioners":
                    return "Belts & Tensioners";
                case "Engine, Fuel and Exhaust":
                    return "Engine, Fuel & Exhaust";
                case "Suspension and Steering":
                    return "Suspension & Steering";
                case "Cooling and Heating":
                    return "Cooling & Heating";
                case "Exterior Body and Interior":
                    return "Exterior/Body/Interior";
                default:
                    return description;
            }
        }

		/// <summary>
		/// Looks up a translation key for each known category and passes the English text as the
		/// fallback; unknown descriptions are returned as they are, untranslated.
		/// </summary>
		private async Task<string> LocaliseDescription(string description)
		{
			switch (description)
			{
				case "Belts and Tensioners":
					return await _translationService.GetString("BeltsAndTensioners", "Belts and Tensioners").ConfigureAwait(false);
				case "Engine, Fuel and Exhaust":
					return await _translationService.GetString("EngineFuelAndExhaust", "Engine, Fuel and Exhaust").ConfigureAwait(false);
				case "Suspension and Steering":
					return await _translationService.GetString("SuspensionAndSteering", "Suspension and Steering").ConfigureAwait(false);
				case "Cooling and Heating":
					return await _translationService.GetString("CoolingAndHeating", "Cooling and Heating").ConfigureAwait(false);
				case "Exterior Body and Interior":
                    return await _translationService.GetString("ExteriorBodyAndInterior", "Exterior Body and Interior").ConfigureAwait(false);
				case "Transmission":
					return await _translationService.GetString("Transmission", "Transmission").ConfigureAwait(false);
				case "Electrical":
					return await _translationService.GetString("Electrical", "Electrical").ConfigureAwait(false);
				case "Lighting":
					return await _translationService.GetString("Lighting", "Lighting").ConfigureAwait(false);
				case "Consumables":
					return await _translationService.GetString("Consumables", "Consumables").ConfigureAwait(false);
				case "Lubricants and Fluids":
					return await _translationService.GetString("LubricantsAndFluids", "Lubricants and Fluids").ConfigureAwait(false);
				case "Braking":
					return await _translationService.GetString("Braking", "Braking").ConfigureAwait(false);
				case "Filtration":
					return await _translationService.GetString("Filtration", "Filtration").ConfigureAwait(false);
				case "Ignition":
					return await _translationService.GetString("Ignition", "Ignition").ConfigureAwait(false);
				default:
					return description;
			}
		}

        // Toggles the selected item's details and collapses the previously selected item
        public void ShowOrHideItems(OpportunityCalculatorPresentationModel item)
        {
            // Tapping the expanded item again flips its visibility; tapping a different item
            // collapses the old one and expands the new one, so at most one item is open at a
            // time.
            if (_oldItem == item)
            {
                item.IsVisible = !item.IsVisible;
                UpdateProducts(item);
            }
            else
            {
                if (_oldItem != null)
                {
                    _oldItem.IsVisible = false;
                    UpdateProducts(_oldItem);
                }
                item.IsVisible = true;
                UpdateProducts(item);
            }
            _oldItem = item;
        }
        /// <summary>
        /// Removing the item and inserting it again at the same index raises collection change
        /// events, so the bound list redraws that row; the item must be in
        /// DisplayedOpportunityCalculatorList, otherwise IndexOf returns -1 and Insert throws.
        /// </summary>
        private void UpdateProducts(OpportunityCalculatorPresentationModel item)
        {
            int index = DisplayedOpportunityCalculatorList.IndexOf(item);
            DisplayedOpportunityCalculatorList.Remove(item);
            DisplayedOpportunityCalculatorList.Insert(index, item);
        }

		/// <summary>
		/// Replaces the job's calculator model and persists the job through the shared variables;
		/// SaveJob persists through the same call.
		/// </summary>
		public async Task UpdateJobOpportunityCalculator(OpportunityCalculatorModel model)
		{
			SelectedJob.OpportunityCalculator = model;
			await _sharedVariables.UpdateJob(SelectedJob, false);
		}

		/// <summary>
		/// A false argument, as passed by ViewDisappearing and the action bar timer, saves quietly;
		/// null from the save button or true shows the success toast.
		/// </summary>
		private async Task SaveJob(object arg)
		{
			if (SelectedJob is not null && !_saving)
			{
				_saving = true;
				// The vehicle count is stored as text under the profile id that UpdateList reads
				// back; an existing entry is updated, otherwise a new TEXT field is added, but
				// nothing is stored when ProfileData is null.
				if (SelectedJob.ProfileData != null)
				{
					var profileData = SelectedJob.ProfileData.Find(x => x.Id == "Profile.NumberOfVehiclesRepaired");
					if (profileData != null)
					{
						profileData.Value = AmountOfVehicles.ToString();
					}
					else
					{
						SelectedJob.ProfileData.Add(new DynamicFieldModel { Id = "Profile.NumberOfVehiclesRepaired", Value = AmountOfVehicles.ToString(), Type = "TEXT", Binding = "AmountOfVehicles" });
					}
				}
				// _saving is only cleared after UpdateJob has finished and ServerSave has been
				// called; if UpdateJob throws, the flag stays set and later saves take the fail
				// branch.
				await _sharedVariables.UpdateJob(SelectedJob, false);
				ServerSave("OpportunityCalculatorViewModel: SaveJob");
				_saving = false;
				if (arg is bool boolResult)
				{
					if (!boolResult)
					{
						return;
					}
				}
				UserDialogs.Instance.Toast(SuccessToast);
			}
			else
			{
				// Shown when there is no selected job or a save is already running; the handle
				// returned by Toast is disposed when this block ends.
				using var toast = UserDialogs.Instance.Toast(FailToast);
			}
		}

        #endregion

        #region Commands

        public IMvxAsyncCommand<bool> TogglePurchasePerMonthCommand { get; private set; }
        public IMvxAsyncCommand<double> AmountOfVehiclesCommand { get; private set; }
        public IMvxAsyncCommand<object> SaveCommand { get; private set; }

        #endregion

        #region Opportunity calculation properties

        /// <summary>
        /// Holds every category item; UpdateLoyaltyPercentages and UpdateProducts work on this
        /// list, while PresentationList only holds the current tab's items.
        /// </summary>
        private ObservableCollection<OpportunityCalculatorPresentationModel> displayedOpportunityCalculatorList = new ObservableCollection<OpportunityCalculatorPresentationModel>();
        private ObservableCollection<OpportunityCalculatorPresentationModel> presentationList = new ObservableCollection<OpportunityCalculatorPresentationModel>();
        private OpportunityCalculatorPresentationModel selectedItem;

        private bool loadingVisible;
        private bool noRollingSalesVisible;
        private bool rollingSalesVisible;

        public ObservableCollection<OpportunityCalculatorPresentationModel> DisplayedOpportunityCalculatorList
        {
            get => displayedOpportunityCalculatorList;
            set
            {
                displayedOpportunityCalculatorList = value;
                RaisePropertyChanged(() => DisplayedOpportunityCalculatorList);
            }
        }

		/// <summary>
		/// Set once per successful load; PositionSelected reads from it to fill PresentationList
		/// for the chosen tab.
		/// </summary>
		public IEnumerable<ObservableGroup<string, OpportunityCalculatorPresentationModel>> ProductGroupList
		{
			get => productGroupList;
			set
			{
				productGroupList = value;
				RaisePropertyChanged(() => ProductGroupList);
			}
		}

        public ObservableCollection<OpportunityCalculatorPresentationModel> PresentationList
        {
            get => presentationList;
            set
            {
                presentationList = value;
				RaisePropertyChanged(() => PresentationList);
			}
        }

        public OpportunityCalculatorPresentationModel SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        public bool LoadingVisible
        {
            get => loadingVisible;
            set
            {
                loadingVisible = value;
                RaisePropertyChanged(() => LoadingVisible);
            }
        }

        public bool NoRollingSalesVisible
        {
            get => noRollingSalesVisible;
            set
            {
                noRollingSalesVisible = value;
                RaisePropertyChanged(() => NoRollingSalesVisible);
            }
        }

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

        #endregion

        #region Main Props

        // Actual Parts Purchases card
        private double _actualMonth;
        private double _actualYear;
        public double ActualMonthValue
        {
            get => _actualMonth;
            set
            {
                _actualMonth = value;
                RaisePropertyChanged(() => ActualMonthValue);
            }
        }

        public double ActualYearValue
        {
            get => _actualYear;
            set
            {
                _actualYear = value;
                RaisePropertyChanged(() => ActualYearValue);
            }
        }

        // Existing Workload card
        private double _avePartsValue;
        public double AveragePartsValue
        {
            get => _avePartsValue;
            set
            {
                _avePartsValue = value;
                RaisePropertyChanged(() => AveragePartsValue);
            }
        }

        private bool purchasePerMonthToggle;

        public bool PurchasePerMonthToggle
        {
            get => purchasePerMonthToggle;
            set
            {
                purchasePerMonthToggle = value;
                RaisePropertyChanged(() => PurchasePerMonthToggle);
            }
        }
        /// <summary>
        /// Vehicles seen per month, set only through AmountOfVehiclesStepper in this class, and
        /// written to the profile as text by SaveJob.
        /// </summary>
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

        // Default of vehicles seen per month
        private double defaultAmountOfVehicles;
        /// <summary>
        /// Holds the count parsed from the job profile on load; the stepper does not change it.
        /// </summary>
        public double DefaultAmountOfVehicles
        {
            get => defaultAmountOfVehicles;
            set
            {
                defaultAmountOfVehicles = value;
                RaisePropertyChanged(() => DefaultAmountOfVehicles);
            }
        }


        // Monthly potential: average parts value times vehicles seen per month
        private double potential;
        public double Potential
        {
            get => potential;
            set
            {
                potential = value;
                RaisePropertyChanged(() => Potential);
            }
        }

        // Loyalty percentage of annual purchases against annual potential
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

        // Translated labels
        private string purchaseLoyaltyTranslated;
        public string PurchaseLoyaltyTranslated
        {
            get => purchaseLoyaltyTranslated;
            set
            {
                purchaseLoyaltyTranslated = value;
                RaisePropertyChanged(() => PurchaseLoyaltyTranslated);
            }
        }
        private string avePartsValuePerVehicleInParcTranslated;
        public string AvePartsValuePerVehicleInParcTranslated
        {
            get => avePartsValuePerVehicleInParcTranslated;
            set
            {
                avePartsValuePerVehicleInParcTranslated = value;
                RaisePropertyChanged(() => AvePartsValuePerVehicleInParcTranslated);
            }
        }
        private string vehiclesSeenPerMonthTranslated;
        public string VehiclesSeenPerMonthTranslated
        {
            get => vehiclesSeenPerMonthTranslated;
            set
            {
                // The setter appends a colon, so "Vehicles seen per month" is stored as "Vehicles
                // seen per month:".
                vehiclesSeenPerMonthTranslated = $"{value}:";
                RaisePropertyChanged(() => VehiclesSeenPerMonthTranslated);
            }
        }
        private string purchasesMonthlyTranslated;
        public string PurchasesMonthlyTranslated
        {
            get => purchasesMonthlyTranslated;
            set
            {
                purchasesMonthlyTranslated = value;
                RaisePropertyChanged(() => PurchasesMonthlyTranslated);
            }
        }
        private string purchasesAnnuallyTranslated;
        public string PurchasesAnnuallyTranslated
        {
            get => purchasesAnnuallyTranslated;
            set
            {
                purchasesAnnuallyTranslated = value;
                RaisePropertyChanged(() => PurchasesAnnuallyTranslated);
            }
        }
        private string purchasePerString;
        public string PurchasePerString
        {
            get => purchasePerString;
            set
            {
                purchasePerString = value;
                RaisePropertyChanged(() => PurchasePerString);
            }
        }
        /// <summary>
        /// Returns the monthly or annual label that matches the toggle; it returns null if called
        /// before ViewAppearing has loaded the translations.
        /// </summary>
        private string SetPurchasePer()
        {
            if (PurchasePerMonthToggle)
            {
                return PurchasesMonthlyTranslated;
            }
            return PurchasesAnnuallyTranslated;
        }

        // Next two properties to clear confusion from annual vs monthly
        // When toggling between annual vs monthly the below values will change
        // Calculating percent of actual purchase vs amount of vehicles * parts value could be different
        // So for annual is 12 * potential
        private double purchasePerPotential;
        private double purchasePerActual;
        public double PurchasePerPotential
        {
            get => purchasePerPotential;
            set
            {
                purchasePerPotential = value;
                RaisePropertyChanged(() => PurchasePerPotential);
            }
        }
        public double PurchasePerActual
        {
            get => purchasePerActual;
            set
            {
                purchasePerActual = value;
                RaisePropertyChanged(() => PurchasePerActual);
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// After the toggle changes, the label and the displayed potential and actual values are
        /// refreshed together, so they always refer to the same period.
        /// </summary>
        private async Task TogglePurchasePerMonth(bool arg)
        {
            if (arg) // next arrow is pressed
            {
                PurchasePerMonthToggle = true;
            }
            else
            {
                PurchasePerMonthToggle = false;
            }
            PurchasePerString = SetPurchasePer();
            await SetPurchasePerValues();
        }

        /// <summary>
        /// Example: AveragePartsValue 150 and 40 vehicles give Potential 6000; an ActualYearValue
        /// of 36000 against 6000 × 12 = 72000 gives a loyalty of 50.
        /// </summary>
        private async Task AmountOfVehiclesStepper(double arg)
		{
            AmountOfVehicles = arg;
            Potential = AveragePartsValue * AmountOfVehicles;
            // This is plain double division, so a zero Potential gives Infinity or NaN instead of
            // throwing an exception.
            OverallPurchaseLoyalty = (ActualYearValue / (Potential * 12)) * 100;
			// The display values are updated first, then every item is recomputed from the new
			// vehicle count.
			await SetPurchasePerValues();
			await UpdateLoyaltyPercentages();
        }

        /// <summary>
        /// With Potential 6000, monthly mode shows 6000 against ActualMonthValue, and annual mode
        /// shows 72000 against ActualYearValue.
        /// </summary>
        private Task SetPurchasePerValues() // Set display value, depending on monthly or annual toggle
        {
            if (PurchasePerMonthToggle)
            {
                PurchasePerPotential = Potential;
                PurchasePerActual = ActualMonthValue;
            }
            else
            {
                PurchasePerPotential = Potential * 12;
                PurchasePerActual = ActualYearValue;
            }
			return Task.CompletedTask;
		}

		/// <summary>
		/// Each item's figures build on the previous one: vehicles, then monthly value, then yearly
		/// value, then the percentage. Each result passes through FiniteOrDefault before it is
		/// stored.
		/// </summary>
		private Task UpdateLoyaltyPercentages()
        {
            if (DisplayedOpportunityCalculatorList != null && DisplayedOpportunityCalculatorList.Any())
            {
                foreach (var item in DisplayedOpportunityCalculatorList)
                {
                    // Example: 40 vehicles at a share of 0.25 give 10 vehicles; the label becomes
                    // 25, and 80 per job gives 800 per month and 9600 per year.
                    item.AverageVehiclesPerMonthValue = (AmountOfVehicles * item.AverageVehiclesPerMonthPercent).FiniteOrDefault();
                    item.AverageVehiclesPerMonthPercentLabel = (item.AverageVehiclesPerMonthPercent * 100).FiniteOrDefault();
                    item.AveragePartsValuePerMonth = (item.AverageVehiclesPerMonthValue * item.AveragePartsValuePerJob).FiniteOrDefault();
                    item.AveragePartsValuePerYear = (item.AveragePartsValuePerMonth * 12).FiniteOrDefault();
                    // Compares the item's actual yearly purchases with its yearly potential; for
                    // example, 4800 against 9600 gives 50.
                    item.Percentage = ((item.ActualPartsPurchasesPerYear / item.AveragePartsValuePerYear) * 100).FiniteOrDefault();
                }
            }
			return Task.CompletedTask;
		}
		#endregion
    }
}
