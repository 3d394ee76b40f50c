/*
 * Hosts the master/detail shell: when it appears, it navigates to MenuViewModel as the master and
 * then to a detail page, JobsViewModel by default. On iOS, if the menu's current view model is not
 * JobsViewModel and a job is selected in ISharedVariables, it rebuilds the menu state from that
 * job and from the selected section. The shell then reopens on AttachmentsViewModel.
 * DetailsViewModel, Menu and Section are fields, so values set on one appearance carry into later
 * ones.
 */
using System;
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Shared;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CheckList;
using ActivityManager.Core.Models.Job;
using ActivityManager.Core.Models.MenuItems;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Serilog;
using Xamarin.Forms;

namespace ActivityManager.Core.ViewModels    
{
    public class MasterDetailViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        public readonly ISharedVariables _sharedVarsService;
        
        public MasterDetailViewModel(
            IMvxNavigationService navigationService,
            ISharedVariables sharedVariables)
        {
            _navigationService = navigationService;
            _sharedVarsService = sharedVariables;
            // Detail target by name, used when no Section is set.
            DetailsViewModel = "JobsViewModel";
        }

        public IMvxAsyncCommand ShowInitialMenuCommand { get; private set; }
        public IMvxAsyncCommand ShowDetailCommand { get; private set; }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            try
            {
                if (Device.RuntimePlatform == Device.iOS &&
                    MenuViewModel.CurrentViewModel != "JobsViewModel")
                {
                    var job = _sharedVarsService.GetSelectedJob();
                    if (job != null)
                    {
                        DetailsViewModel = "AttachmentsViewModel";
                        // The job's Type value is cast directly to MenuOptions, so its numbers
                        // must match that enum's members.
                        var menu = (MenuOptions)job.Type;
                        Menu = new RefreshMenuItems(this)
                        {
                            SelectedMenu = menu,
                            SelectedViewModel = DetailsViewModel,
                        };
                        Section = _sharedVarsService.GetSelectedSection();
                    }
                }
                // Runs the two navigations in order, menu first; the catch below covers only the
                // work done before the task is created, since faults inside it are captured by
                // MvxNotifyTask.
                MvxNotifyTask.Create(async () =>
                {
                    await ShowInitialViewModel(); 
                    await ShowDetailViewModel();
                } );

            }
            catch(Exception ex)
            {
                Log.Error("MasterDetailViewModel ViewAppearing failed: {0}", ex.Message);
            }
        }




        private async Task ShowInitialViewModel()
        {
            if (Menu != null)
            {
                await _navigationService
                    .Navigate<MenuViewModel, RefreshMenuItems>(
                        Menu)
                    .ConfigureAwait(false);
            }
            else
            {
                await _navigationService
                    .Navigate<MenuViewModel>()
                    .ConfigureAwait(false);
            }
        }

        private async Task ShowDetailViewModel()
        {
            // A stored section is passed to AttachmentsViewModel as its parameter; otherwise
            // navigation goes by the DetailsViewModel name.
            if (Section != null)
            {
                await _navigationService
                    .Navigate<AttachmentsViewModel, BaseModel>(Section)
                    .ConfigureAwait(false);
            }
            else
            {
                await _navigationService
                    .Navigate(DetailsViewModel)
                    .ConfigureAwait(false);
            }
        }

        private string DetailsViewModel;
        private RefreshMenuItems Menu;
        private SectionPresentationModel Section;
    }
}
