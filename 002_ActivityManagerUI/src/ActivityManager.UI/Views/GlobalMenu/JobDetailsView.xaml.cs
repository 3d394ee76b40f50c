/*
 * Code-behind for a job page shown in the detail pane, which swaps between a details panel and a
 * map panel by sliding and fading them, and lets phone users tap the company number to dial it.
 * The two button handlers mirror each other: each parks the incoming panel off to the right,
 * animates both panels together, then hides the outgoing panel and resets its opacity and
 * position.
 */
using ActivityManager.Core.InternalServices.Translation;
using ActivityManager.Core.Models;
using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views.GlobalMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    public partial class JobDetailsView : MvxContentPage
    {
        public JobDetailsView()
        {
            InitializeComponent();
        }

        public new JobDetailsViewModel ViewModel
        {
            get => (JobDetailsViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        async void MapButton_Clicked(object sender, EventArgs e)
        {
            // Returning here keeps a repeated tap from replaying the animation over a map that is
            // already shown.
            if (MapStack.IsVisible)
            {
                return;
            }
            
            // Zero-length moves place the map offscreen to the right and fully transparent before
            // it becomes visible, so it slides in rather than pops.
            await MapStack.TranslateTo(Width, MapStack.TranslationY, 0, Easing.SinIn);
            await MapStack.FadeTo(0, 0, Easing.SinIn);

            MapStack.IsVisible = true;

            var detailAnimation = DetailsStack.TranslateTo(-Width, DetailsStack.TranslationY, 300, Easing.SinIn);
            var detailsFadeAnimation = DetailsStack.FadeTo(0, 100, easing: Easing.SinIn);

            var mapAnimation = MapStack.FadeTo(1, 300, Easing.SinIn);
            var mapTranslateAnimation = MapStack.TranslateTo(0, 0, 300, Easing.SinIn);

            // Details fade in 100 ms but slide for 300 ms; awaiting all four keeps the hide below
            // from cutting the slide short.
            await Task.WhenAll(detailAnimation, detailsFadeAnimation, mapAnimation, mapTranslateAnimation);

            DetailsStack.IsVisible = false;

            // Restoring opacity and offset while hidden gives DetailsButton_Clicked a known
            // starting state.
            await DetailsStack.FadeTo(1, 0);
            await DetailsStack.TranslateTo(0, 0, 0);

            // Only the first pin is used; with no pin the map keeps its current region.
            var pin = CustomMap?.Pins?.FirstOrDefault();

            if (pin != null)
            {
                // Wait a bit for animation before map move
                await Task.Delay(500);
                CustomMap.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(
                     pin.Position, Xamarin.Forms.Maps.Distance.FromMiles(.4)));
            }
        }

        async void DetailsButton_Clicked(object sender, EventArgs e)
        {
            if (DetailsStack.IsVisible)
            {
                return;
            }

            await DetailsStack.TranslateTo(Width, DetailsStack.TranslationY, 0, Easing.SinIn);
            await DetailsStack.FadeTo(0, 0, Easing.SinIn);

            DetailsStack.IsVisible = true;

            var mapAnimation = MapStack.TranslateTo(-Width, MapStack.TranslationY, 300, Easing.SinIn);
            var mapFadeAnimation = MapStack.FadeTo(0, 100, easing: Easing.SinIn);

            var detailsAnimation = DetailsStack.FadeTo(1, 300, Easing.SinIn);
            var detailsTranslateAnimation = DetailsStack.TranslateTo(0, 0, 300, Easing.SinIn);

            await Task.WhenAll(mapAnimation, mapFadeAnimation, detailsAnimation, detailsTranslateAnimation);

            MapStack.IsVisible = false;

            await MapStack.FadeTo(1, 0);
            await MapStack.TranslateTo(0, 0, 0);
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Dialing happens only on phones, and is skipped when the number text is null or
            // empty.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (!String.IsNullOrEmpty(CompanyPhone.Text))
                {
                    await Launcher.OpenAsync(new Uri("tel:" + CompanyPhone.Text));
                }
            }
        }
    }
}
