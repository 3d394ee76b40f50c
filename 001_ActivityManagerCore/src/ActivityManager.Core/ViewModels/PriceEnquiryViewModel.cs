/*
 * Shows the selected job's price enquiries and lets the user add, edit or delete them.
 * ViewAppearing loads the translated labels first, then UpdateList turns
 * SelectedJob.PriceEnquiries into presentation models for the list. Add and edit open
 * PriceEnquiryDetailsViewModel and await the model it returns; a non-null result is mapped to
 * PriceEnquiryModel and merged into the job's list. Tapping an item sets SelectedItem, whose
 * setter opens an edit/delete action sheet. Each change goes through UpdatePriceEnquiries, which
 * stores the job and calls ServerSave, and then the list is rebuilt.
 */
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.ViewModels.Base;
using Acr.UserDialogs;
using AutoMapper;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ActivityManager.Core.Models.Brand;
using ActivityManager.Core.Models.Dealer;
using ActivityManager.Core.Models.PriceEnquiry;

namespace ActivityManager.Core.ViewModels
{
    public class PriceEnquiryViewModel : ActivityBaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// Captured from SelectedJob on appearing and stamped onto newly added enquiries.
        /// </summary>
        int CurrentJobId;

        /// <summary>
        /// This variable will contain the datasource for the listview.
        /// </summary>
        private ObservableCollection<PriceEnquiryPresentationModel> displayedPriceEnquiryList = new ObservableCollection<PriceEnquiryPresentationModel>();

        private PriceEnquiryPresentationModel selectedItem;

        /// <summary>
        /// These stay empty until ViewAppearing loads them. The action sheet's result is matched
        /// against the edit and delete strings, and the rest are passed into each item's
        /// constructor.
        /// </summary>
        private string EditPriceEnquiryTranslated = string.Empty;
        private string DeletePriceEnquiryTranslated = string.Empty;
        private string CancelTranslated = string.Empty;
        private string SelectActionTranslated = string.Empty;
        private string BrandTranslated = string.Empty;
        private string ProductDescriptionTranslated = string.Empty;
        private string PartNumberTranslated = string.Empty;
        private string CompetitorOfferTranslated = string.Empty;
        private string QuantityTranslated = string.Empty;
        private string MessageTranslated = string.Empty;
        private bool noPriceEnquiries;
        private bool listPriceEnquiryVisible;

        #endregion

        public PriceEnquiryViewModel()
        {
            AddPriceEnquiryCommand = new MvxAsyncCommand<object>(AddPriceEnquiry);

            // The arrows are enabled from the menu's previous and next names, read once when the
            // view model is constructed.
            var disableNext = string.IsNullOrEmpty(MenuViewModel.NextViewModel);
            var disableBack = string.IsNullOrEmpty(MenuViewModel.PreviousViewModel);

            // Add and submit are active here; save is disabled.
            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton() { Location = LocationEnum.Left, Icon = FontAwesomeIcon.AngleLeft, Command = MenuViewModel.NavigateCommand, CommandParameter = MenuViewModel.PreviousViewModel, Disabled = disableBack },
                new CommandButton() { Location = LocationEnum.MidLeft, Icon = FontAwesomeIcon.Save, Disabled = true },
                new CommandButton() { Command = AddPriceEnquiryCommand,  Location = LocationEnum.Center, Icon = FontAwesomeIcon.Plus },
                new CommandButton() { Location = LocationEnum.MidRight, Icon = FontAwesomeIcon.Submit, Command = SubmitCommand },
                new CommandButton() { Location = LocationEnum.Right, Command = MenuViewModel.NavigateCommand, CommandParameter= MenuViewModel.NextViewModel, Icon= FontAwesomeIcon.AngleRight, Disabled = disableNext },

            };
        }

       
        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            // Each lookup passes a key and the English text to use by default.
            EditPriceEnquiryTranslated = await _translationService.GetString("EditPriceEnquiry", "Edit Price Enquiry").ConfigureAwait(false);
            DeletePriceEnquiryTranslated = await _translationService.GetString("DeletePriceEnquiry", "Delete Price Enquiry").ConfigureAwait(false);
            CancelTranslated = await _translationService.GetString("Cancel", "Cancel").ConfigureAwait(false);
            SelectActionTranslated = await _translationService.GetString("SelectAction", "Select Action").ConfigureAwait(false);
            BrandTranslated = await _translationService.GetString("Brand", "Brand").ConfigureAwait(false);
            ProductDescriptionTranslated = await _translationService.GetString("ProductDescription", "Product Description").ConfigureAwait(false);
            PartNumberTranslated = await _translationService.GetString("PartNumbers", "Part Number(s)").ConfigureAwait(false);
            CompetitorOfferTranslated = await _translationService.GetString("CompetitorOffer", "Competitor Offer").ConfigureAwait(false);
            QuantityTranslated = await _translationService.GetString("Quantity", "Quantity").ConfigureAwait(false);
            MessageTranslated = await _translationService.GetString("Message", "Message").ConfigureAwait(false);
            // The list starts in its empty state, so if the job is missing the "no enquiries"
            // state stays visible.
            NoPriceEnquiries = true;
            ListPriceEnquiryVisible = false;
            if (SelectedJob == null)
            {
                Serilog.Log.Error("Failed getting the selected job");
                UserDialogs.Instance.HideLoading();
                return;
            }

            CurrentJobId = SelectedJob.JobId;

            await UpdateList();
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Builds a new collection on every call and replaces DisplayedPriceEnquiryList rather than
        /// editing it in place. The work is synchronous and returns a completed task.
        /// </summary>
        private Task UpdateList()
        {
            ObservableCollection<PriceEnquiryPresentationModel> TempPriceEnquiryList = new ObservableCollection<PriceEnquiryPresentationModel>();
            List<PriceEnquiryModel> PriceEnquiries = SelectedJob.PriceEnquiries;
            if(PriceEnquiries != null)
            {
                foreach(PriceEnquiryModel item in PriceEnquiries)
                {
                    // Passes the translated labels into each item's constructor, so these must
                    // already be loaded.
                    PriceEnquiryPresentationModel priceEnquiry = new PriceEnquiryPresentationModel(BrandTranslated, ProductDescriptionTranslated, PartNumberTranslated, CompetitorOfferTranslated, QuantityTranslated, MessageTranslated)
                    {
                        JobId = item.JobId,
                        PriceEnquiryId = item.PriceEnquiryId, 
                        Brand = item.Brand,
                        ProductDescription = item.ProductDescription,
                        PartNumber = item.PartNumber,
                        CompetitorOffer = item.CompetitorOffer,
                        Quantity = item.Quantity,
                        Message = item.Message
                    };
                    TempPriceEnquiryList.Add(priceEnquiry);
                }
            }
            DisplayedPriceEnquiryList = TempPriceEnquiryList;
            // True only for an empty list. For example, 0 items sets NoPriceEnquiries to true and
            // hides the list; 2 items sets it to false and shows the list.
            NoPriceEnquiries = DisplayedPriceEnquiryList == null || DisplayedPriceEnquiryList.Count > 0 ? false : true;
            ListPriceEnquiryVisible = !NoPriceEnquiries;
            return Task.CompletedTask;
        }

        #region Private Functions

        private async Task GoToEditPriceEnquiry()
        {
            if (SelectedItem != null)
            {
                // The as cast gives null both when the user backs out and when the result is not a
                // presentation model.
                PriceEnquiryPresentationModel ResultPriceEnquiryPresentationModel = await _navigationService.Navigate<PriceEnquiryDetailsViewModel, BaseModel, BaseModel>(SelectedItem).ConfigureAwait(false) as PriceEnquiryPresentationModel;
                if (ResultPriceEnquiryPresentationModel != null)
                {
                    // Edit the item that was changed.
                    PriceEnquiryModel ResultPriceEnquiry = _mapper.Map<PriceEnquiryModel>(ResultPriceEnquiryPresentationModel);
                    List<PriceEnquiryModel> PriceEnquiries = SelectedJob.PriceEnquiries;

                    if (PriceEnquiries == null)
                        PriceEnquiries = new List<PriceEnquiryModel>();

                    // Copies the edited fields onto every stored enquiry with the matching id,
                    // leaving id and JobId unchanged. If nothing matches, the list is still saved
                    // unchanged.
                    PriceEnquiries.Where(x => x.PriceEnquiryId == ResultPriceEnquiry.PriceEnquiryId).ToList().ForEach(x => { x.Brand = ResultPriceEnquiry.Brand; x.ProductDescription = ResultPriceEnquiry.ProductDescription; x.PartNumber = ResultPriceEnquiry.PartNumber; x.CompetitorOffer = ResultPriceEnquiry.CompetitorOffer; x.Quantity = ResultPriceEnquiry.Quantity; x.Message = ResultPriceEnquiry.Message; });

                    await UpdatePriceEnquiries(PriceEnquiries);
                    await UpdateList();
                    // Clearing the selection does not reopen the popup, because the setter skips
                    // null.
                    SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// Called from the SelectedItem setter without being awaited.
        /// </summary>
        private async Task ShowPopUp()
        {
            var types = new[]
            {
                EditPriceEnquiryTranslated,
                DeletePriceEnquiryTranslated
            };

            // Cancel returns the cancel text, which matches neither branch below.
            var selection = await UserDialogs.Instance.ActionSheetAsync(SelectActionTranslated, CancelTranslated, null, null, types);

            // The branch is chosen by comparing translated text, so the edit and delete labels
            // must differ.
            if (selection.Equals(EditPriceEnquiryTranslated, StringComparison.Ordinal))
            {
                await GoToEditPriceEnquiry();
                SelectedItem = null;
            }
            // The predicate below reads SelectedItem, so SelectedItem must still be set at this
            // point.
            if (selection.Equals(DeletePriceEnquiryTranslated, StringComparison.Ordinal))
            {
                //Delete
                List<PriceEnquiryModel> PriceEnquiries = SelectedJob.PriceEnquiries;

                if (PriceEnquiries == null)
                    PriceEnquiries = new List<PriceEnquiryModel>();
                // Removes every stored enquiry with the chosen id.
                PriceEnquiries.RemoveAll(x => x.PriceEnquiryId == SelectedItem.PriceEnquiryId);

                await UpdatePriceEnquiries(PriceEnquiries);
                await UpdateList();
            }
            // The selection is cleared whatever the outcome, including cancel.
            SelectedItem = null;
        }

        /// <summary>
        /// Replaces the job's list, stores the job through _sharedVariables, and only then calls
        /// ServerSave with a label naming the caller.
        /// </summary>
        public async Task UpdatePriceEnquiries(List<PriceEnquiryModel> PriceEnquiries)
        {
            var currentJob = SelectedJob;
            currentJob.PriceEnquiries = PriceEnquiries;
            await _sharedVariables.UpdateJob(currentJob);
            ServerSave("PriceEnquiryViewModel: UpdatePriceEnquiries");
        }
        #endregion

        #region Button
        public IMvxAsyncCommand<object> AddPriceEnquiryCommand
        {
            get; private set;
        }

        /// <summary>
        /// The new model carries only JobId and the labels; its id stays empty until the details
        /// screen saves it.
        /// </summary>
        private async Task AddPriceEnquiry(object parameter)
        {
            PriceEnquiryPresentationModel NewPriceEnquiryPresentationModel = new PriceEnquiryPresentationModel(BrandTranslated, ProductDescriptionTranslated, PartNumberTranslated, CompetitorOfferTranslated, QuantityTranslated, MessageTranslated)
            {
                JobId = CurrentJobId,
            };

            BaseModel result = await _navigationService.Navigate<PriceEnquiryDetailsViewModel, BaseModel, BaseModel>(NewPriceEnquiryPresentationModel).ConfigureAwait(false);

            if (result != null)
            {
                // This is a direct cast, so a result of another BaseModel type throws here.
                PriceEnquiryPresentationModel ResultPriceEnquiryPresentationModel = (PriceEnquiryPresentationModel)result;
                PriceEnquiryModel ResultPriceEnquiry = _mapper.Map<PriceEnquiryModel>(ResultPriceEnquiryPresentationModel);
                List<PriceEnquiryModel> PriceEnquiries = SelectedJob.PriceEnquiries;

                if (PriceEnquiries == null)
                    PriceEnquiries = new List<PriceEnquiryModel>();
                // The new enquiry is appended, so it appears last after UpdateList.
                PriceEnquiries.Add(ResultPriceEnquiry);

                await UpdatePriceEnquiries(PriceEnquiries);
                await UpdateList();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The datasource for the ListView. Will handle all the visible items.
        /// </summary>
        public ObservableCollection<PriceEnquiryPresentationModel> DisplayedPriceEnquiryList
        {
            get => displayedPriceEnquiryList;
            set
            {
                displayedPriceEnquiryList = value;
                RaisePropertyChanged(() => DisplayedPriceEnquiryList);
            }
        }

        public PriceEnquiryPresentationModel SelectedItem
        {
            get => selectedItem;

            set
            {
                selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
                // Any non-null assignment opens the action sheet. The call is not awaited, so the
                // setter returns at once.
                if (selectedItem != null)
                    ShowPopUp();
            }
        }

        public bool NoPriceEnquiries
        {
            get => noPriceEnquiries;

            set
            {
                noPriceEnquiries = value;
                RaisePropertyChanged(() => NoPriceEnquiries);
            }
        }

        public bool ListPriceEnquiryVisible
        {
            get => listPriceEnquiryVisible;

            set
            {
                listPriceEnquiryVisible = value;
                RaisePropertyChanged(() => ListPriceEnquiryVisible);
            }
        }
        #endregion
    }
}
