/*
 * Shows a toast and retries pending uploads whenever the device's network access changes. The
 * constructor resolves the API and translation services from the MvvmCross container. It
 * subscribes to Xamarin.Essentials connectivity events, then starts Setup without awaiting it, and
 * Setup builds the two toast configurations from translated text. Each change event picks the lost
 * or restored toast from the new access level and logs the change. It then shows the toast through
 * Acr.UserDialogs and asks the API service to push pending data to the server.
 */
using ActivityManager.Core.API.APIService;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using MvvmCross;
using ActivityManager.Core.Constants;

namespace ActivityManager.Core.InternalServices.SynchronizationService
{
    public class ConnectivityService : IConnectivityService
    {
        private readonly ITranslationService _translationService;
        public readonly IAPIService _apiService;

        /// <summary>
        /// Both services come from the MvvmCross container; if one is not registered, TryResolve
        /// leaves its field null.
        /// </summary>
        public ConnectivityService()
        {
            Mvx.TryResolve(out _apiService);
            Mvx.TryResolve(out _translationService);

            Connectivity.ConnectivityChanged -= ConnectivityChanged;
            Connectivity.ConnectivityChanged += ConnectivityChanged;
            Setup();
        }

        private ToastConfig tcInternetLost;
        private ToastConfig tcInternetRestored;

        /// <summary>
        /// Looks up each message by key with an English fallback, then builds a toast at the top of
        /// the screen in the success or fail color constant.
        /// </summary>
        async Task Setup() {
            var connectionLost = await _translationService.GetString("ConnectionLost", "Internet connection lost");
            var connectionRestored = await _translationService.GetString("ConnectionRestored", "Internet connection restored");
            this.tcInternetRestored = new ToastConfig(connectionRestored);
            this.tcInternetRestored.SetBackgroundColor(ColorConstants.ToastSuccess);
            this.tcInternetRestored.Position = ToastPosition.Top;
            this.tcInternetLost = new ToastConfig(connectionLost);
            this.tcInternetLost.SetBackgroundColor(ColorConstants.ToastFail);
            this.tcInternetLost.Position = ToastPosition.Top;
        }

        private async void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // A value not listed below keeps the restored toast. Unknown, None, Local and
            // ConstrainedInternet all count as lost, so only full Internet access shows the
            // restored message.
            ToastConfig toastConfig = tcInternetRestored;
            switch (e.NetworkAccess)
            {
                case NetworkAccess.Unknown:
                    toastConfig = tcInternetLost;
                    break;
                case NetworkAccess.None:
                    toastConfig = tcInternetLost;
                    break;
                case NetworkAccess.Local:
                    toastConfig = tcInternetLost;
                    break;
                case NetworkAccess.ConstrainedInternet:
                    toastConfig = tcInternetLost;
                    break;
                case NetworkAccess.Internet:
                    toastConfig = tcInternetRestored;
                    break;
            }
            Log.Information("Network Access Changed: {0}", e.NetworkAccess);
            // FirstOrDefault logs the default value when the event carries no profiles.
            Log.Information("Connection Profile Changed: {0}", e.ConnectionProfiles.FirstOrDefault());
            // The toast fields stay null until Setup's translation lookups complete, so an event
            // arriving earlier skips the toast but still pushes pending data.
            if (toastConfig != null)
                UserDialogs.Instance.Toast(toastConfig);

            var cancellationSource = new CancellationTokenSource();
            // Runs on every change, losses included, whichever toast was chosen above.
            await _apiService.PushPendingToServer(cancellationSource.Token);
        }
    }
}
