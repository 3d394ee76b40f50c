/*
 * Code-behind for a detail page in a master-detail layout that works with a QuestionViewModel. It
 * passes swipe directions to the view model's swipe command, scrolls the content to the
 * attachments button, and sets the list's height request from a measured list height.
 */
using System;
using System.Threading.Tasks;
using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    public partial class QuestionView : MvxContentPage
    {
		public QuestionView()
        {
			InitializeComponent();
        }

        /// <summary>
        /// The <see cref="QuestionView"/> <see cref="QuestionViewModel"/>
        /// </summary>
		public new QuestionViewModel ViewModel
        {
			// Throws InvalidCastException if the base view model is not a QuestionViewModel.
			get => (QuestionViewModel)base.ViewModel;
			set => base.ViewModel = value;
		}

        private async void ScrollToEnd(object sender, EventArgs e)
        {
            await Task.Delay(200);
            // The handler is async void, so an exception thrown after the delay is not seen by the
            // event source.
            await ScrollContent.ScrollToAsync(AttachmentsButton, ScrollToPosition.Start, true);
        }

        private async void OnSwiped(object sender, SwipedEventArgs e)
        {
            await ViewModel.SwipeCommand.ExecuteAsync(e.Direction);
        }

        private void ViewCell_SizeChanged(object sender, EventArgs e)
        {
            // A sender that is not a ListView is ignored.
            if (sender is ListView listView)
            {
                var totalHeight = 0.0;

                // Example: height 300, top margin 10 and bottom margin 5 give 315.
                totalHeight += listView.Height;
                totalHeight += listView.Margin.Top;
                totalHeight += listView.Margin.Bottom;

                Device.BeginInvokeOnMainThread(() =>
                {
                    QuestionsList.HeightRequest = totalHeight;
                });
            }
        }
    }
}
