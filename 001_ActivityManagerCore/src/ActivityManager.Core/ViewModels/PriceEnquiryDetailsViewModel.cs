/*
 * Lets the user create or edit one price enquiry and hands the result back to the screen that
 * opened it. Prepare takes the PriceEnquiryPresentationModel and picks new or edit mode from
 * whether its id is Guid.Empty. ViewAppearing loads the brands sold by the selected job's dealer,
 * fills the form when editing, and builds the bottom buttons. The save command copies the form
 * fields onto that same object and closes with it as the navigation result. The back command
 * closes with null. Prepare has to run before ViewAppearing and save, because both read
 * PriceEnquiry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Brand;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.Dealer;
using ActivityManager.Core.Models.PriceEnquiry;
using ActivityManager.Core.ViewModels.Base;
using MvvmCross.Commands;

using Serilog;

namespace ActivityManager.Core.ViewModels
{
    public class PriceEnquiryDetailsViewModel : ActivityBaseViewModel
	{
        #region Parameters
        /// <summary>
        /// Set in Prepare. Save writes into this same instance and returns it, so the caller gets
        /// its own object back with the changes.
        /// </summary>
        private PriceEnquiryPresentationModel PriceEnquiry;

        /// <summary>
        /// True when the incoming id is non-empty. On save it decides whether a new Guid is
        /// assigned.
        /// </summary>
        private bool EditionMode;
        #endregion

		#region variables
		private ObservableCollection<BrandModel> brands;
        private BrandModel selectedBrand;
		private string description;
		private string partNumbers;
		private string competitorOffer;
		private int quantity;
		private string quantityString;
		private string message;
        #endregion

        #region Constructor
        public PriceEnquiryDetailsViewModel()
        {
            SavePriceEnquiryAndGoBackCommand = new MvxAsyncCommand<object>(SavePriceEnquiryAndGoBack);
            GoBackWithOutSavingCommand = new MvxAsyncCommand<object>(GoBackWithOutSaving);
        }
        #endregion

        #region xamarin events
        /// <summary>
        /// A parameter of any other type is ignored, which leaves PriceEnquiry unset.
        /// </summary>
        public override void Prepare(BaseModel parameter)
        {
            if (parameter is PriceEnquiryPresentationModel priceEnquiry)
            {
                PriceEnquiry = priceEnquiry;
                // An empty id marks an enquiry that has never been saved.
                if (PriceEnquiry.PriceEnquiryId == Guid.Empty)
                {
                    EditionMode = false;
                } else
                {
                    EditionMode = true;
                }
            }
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            UserDialogs.Instance.ShowLoading(WorkingTranslated);


            // The helper returns an empty list, never null, when the job, dealers, dealer or
            // brands are missing, so Brands is replaced on every appearance.
            var TempBrands = await GetBrandsRelatedWithCurrentJob();
            if (TempBrands != null)
                Brands = new ObservableCollection<BrandModel>(TempBrands);

            // When there is exactly one brand it is preselected, so the user can save without
            // picking one.
            if (Brands.Count == 1)
                SelectedBrand = Brands[0];

            if (EditionMode)
            {
                // Finds the position of the Brands entry whose id matches the stored brand, so
                // SelectedBrand points at the instance held in Brands. For example, with ids [3,
                // 7] and a stored id of 7, the index is 1. SingleOrDefault throws if two brands
                // share that id. Assigning null does nothing because the setter ignores null, so
                // an earlier preselection stays.
                var index = Brands.Select((Value, Index) => new { Value, Index })
                                  .SingleOrDefault(p => p.Value.BrandId == PriceEnquiry.Brand.BrandId)?
                                  .Index;
                SelectedBrand = index.HasValue ? Brands[index.Value] : null;
                Description = PriceEnquiry.ProductDescription;
                CompetitorOffer = PriceEnquiry.CompetitorOffer;
                PartNumbers = PriceEnquiry.PartNumber;
                // Quantity is edited as text and parsed back to a number on save.
                QuantityString = PriceEnquiry.Quantity.ToString();
                Message = PriceEnquiry.Message;
            }

            // Only back and save are active on this screen; add, submit and next are disabled.
            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton() { Command = GoBackWithOutSavingCommand, Location = LocationEnum.Left, Icon= FontAwesomeIcon.AngleLeft },
                new CommandButton() { Command = SavePriceEnquiryAndGoBackCommand, Location = LocationEnum.MidLeft, Icon= FontAwesomeIcon.Save },
                new CommandButton() { Location = LocationEnum.Center, Icon= FontAwesomeIcon.Plus, Disabled = true },
                new CommandButton() { Location = LocationEnum.MidRight, Icon= FontAwesomeIcon.Submit, Disabled = true },
                new CommandButton() { Location = LocationEnum.Right, Icon= FontAwesomeIcon.AngleRight, Disabled = true },
            };
            UserDialogs.Instance.HideLoading();
        }
        #endregion

        /// <summary>
        /// Fetches all brands and dealers, takes the first dealer whose id matches the job's
        /// dealer, and keeps only the brands whose ids are in that dealer's BrandIds. For example,
        /// BrandIds [2, 5] with brands 1, 2 and 3 gives [2].
        /// </summary>
        private async Task<List<BrandModel>> GetBrandsRelatedWithCurrentJob()
        {
            List<BrandModel> brands = await _apiService.GetBrands();
            List<DealerModel> dealers = await _apiService.GetDealers();
            List<BrandModel> TempBrands = new List<BrandModel>();
            if (SelectedJob != null && dealers != null)
            {
                List<int> dealershipBrandIds = dealers.Where(x => x.DealerId == SelectedJob.Dealer.DealerId).Select(x => x.BrandIds).FirstOrDefault();
                if (dealershipBrandIds != null && brands != null)
                {
                    TempBrands.AddRange(brands.Where(brand => dealershipBrandIds.Contains(brand.BrandId)));
                }
            }
            return TempBrands;
        }

        #region Button
        public IMvxAsyncCommand<object> SavePriceEnquiryAndGoBackCommand
        {
            get; private set;
        }

        private async Task SavePriceEnquiryAndGoBack(object arg)
        {
            // Without a brand nothing happens and the screen stays open.
            if (SelectedBrand == null) return;

            // A new enquiry gets its id here, so the list screen can later find it by id to edit
            // or delete it.
            if (!EditionMode)
                PriceEnquiry.PriceEnquiryId = Guid.NewGuid();

            PriceEnquiry.Brand = SelectedBrand;
            PriceEnquiry.CompetitorOffer = CompetitorOffer;
            PriceEnquiry.Message = Message;
            PriceEnquiry.PartNumber = PartNumbers;
            PriceEnquiry.ProductDescription = Description;
            // If parsing fails (empty text, non-numeric text or a value outside the int range),
            // parsed is 0. For example, "12a" stores 0.
            int.TryParse(QuantityString, out int parsed);
            PriceEnquiry.Quantity = parsed;
            // The updated model becomes the result of the caller's awaited Navigate call.
            await _navigationService.Close(this, PriceEnquiry).ConfigureAwait(false);
        }

        public IMvxAsyncCommand<object> GoBackWithOutSavingCommand
        {
            get; private set;
        }

        private async Task GoBackWithOutSaving(object arg)
        {
            // A null result tells the caller that nothing changed.
            await _navigationService.Close(this, null).ConfigureAwait(false);
        }

        #endregion

        #region Properties

        public ObservableCollection<BrandModel> Brands
        {
            get => brands;
            set
            {
                brands = value;
                RaisePropertyChanged(() => Brands);
            }
        }

        public BrandModel SelectedBrand
        {
            get => selectedBrand;
            set
            {
                // Null is ignored, so a binding can't clear a selection once one has been made.
                if (value != null)
                {
                    selectedBrand = value;
                    RaisePropertyChanged(() => SelectedBrand);
                }
            }
        }

        public string Description
        {
            get => description;
            set
            {
                description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public string PartNumbers
        {
            get => partNumbers;
            set
            {
                partNumbers = value;
                RaisePropertyChanged(() => PartNumbers);
            }
        }

        public string CompetitorOffer
        {
            get => competitorOffer;
            set
            {
                competitorOffer = value;
                RaisePropertyChanged(() => CompetitorOffer);
            }
        }

        public int Quantity
        {
            get => quantity;
            set
            {
                quantity = value;
                RaisePropertyChanged(() => Quantity);
            }
        }

        public string QuantityString
        {
            get => quantityString;
            set
            {
                quantityString = value;
                RaisePropertyChanged(() => QuantityString);
            }
        }

        public string Message
        {
            get => message;
            set
            {
                message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        #endregion

    }
}
