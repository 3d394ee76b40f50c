using System.Threading.Tasks;
using ActivityManager.Core.ViewModels.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace ActivityManager.Core.ViewModels.GlobalMenu
{
    /// <summary>The global menu page: its site button takes a star admin (the client's StarAdmin role) to the star site and anyone else to the normal site.
    /// The app has one site, its tasks shell, so both lead there.</summary>
    public class GlobalMenuViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        public GlobalMenuViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
            NavigateToStarSiteCommand = new MvxAsyncCommand(NavigateToSite);
            NavigateToNormalSiteCommand = new MvxAsyncCommand(NavigateToSite);
        }

        public IMvxAsyncCommand NavigateToStarSiteCommand { get; private set; }
        public IMvxAsyncCommand NavigateToNormalSiteCommand { get; private set; }

        public bool IsUserStarAdmin() => Task.Run(() => _apiService.HasRole("StarAdmin")).Result;

        private Task NavigateToSite() => _navigationService.Navigate<MasterDetailViewModel>();
    }
}
