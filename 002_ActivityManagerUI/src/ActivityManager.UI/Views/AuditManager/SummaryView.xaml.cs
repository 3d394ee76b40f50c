/*
 * Code-behind for a page that shows a summary of claims, where each claim holds expandable
 * sections of questions. The tap handlers collapse the other claims and sections through the view
 * model. They then size the tapped expander's content at 40 units per child row, apply a header
 * allowance in a call queued on the main thread, and force the expander to re-measure. A section
 * tap also resizes the enclosing claim expander, which is found by walking five parents up.
 */
using System;
using System.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmCross.Forms.Presenters.Attributes;
using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Views;
using ActivityManager.UI.CustomControls;

namespace ActivityManager.UI.Views
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, NoHistory = false, Animated = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryView : MvxContentPage
    {
        public SummaryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing the selection at once stops rows from staying highlighted and lets the same row
        /// raise the event again.
        /// </summary>
        void SummaryListView_ItemSelected(System.Object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        /// <summary>
        /// Typed wrapper over base.ViewModel; the cast throws if a view model of another type is
        /// assigned.
        /// </summary>
        public new SummaryViewModel ViewModel
        {
            get { return (SummaryViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        private void OnTapped(object sender, EventArgs e)
        {
            var expander = sender as Expander;
            var claimNumber = (expander.Header as Grid).FindByName<CustomLabel>("ClaimNumber");

            // The outer loop only checks whether a claim matches the tapped header's label. For
            // each match, the inner loop collapses every other claim and every section of every
            // claim. If no claim matches, nothing is collapsed.
            foreach (var item in ViewModel.DisplayedSummary.Claims)
            {
                if (item.ClaimNumber == claimNumber.Text)
                {
                    foreach (var claim in ViewModel.DisplayedSummary.Claims.ToList())
                    {
                        if (claim.ClaimNumber != claimNumber.Text) claim.IsExpanded = false;
                        foreach (var section in claim.Sections)
                        {
                            section.IsExpanded = false;
                        }
                    }
                }
            }

            var sectionView = expander.Content.FindByName<StackLayout>("SectionView");
            // For example, 3 section rows give 120 here, and 150 once the 30 header allowance is
            // added on the main thread.
            double totalHeight = (sectionView.Children.Count) * 40;
            expander.Content.HeightRequest = totalHeight;

            double headerHeight = 30; 

            Device.BeginInvokeOnMainThread(() =>
            {
                expander.Content.HeightRequest = totalHeight + headerHeight;
                expander.ForceUpdateSize();
            });
        }

        
        private void SectionOnTapped(object sender, EventArgs e)
        {
            var expander = sender as Expander;
            var sectionName = (expander.Header as Grid).FindByName<CustomLabel>("SectionName");

            // With claims present, sections are collapsed across all claims; otherwise the
            // summary's top-level Sections are used. Matching is by name, so sections sharing the
            // tapped section's name keep their state.
            if (ViewModel.DisplayedSummary.Claims != null)
            {
                // iterate through all sections and collapse every section but the tapped one
                foreach (var item in ViewModel.DisplayedSummary.Claims.SelectMany(x => x.Sections))
                {
                    if (item.Name != sectionName.Text) item.IsExpanded = false;
                }
            }
            else
            {
                foreach (var item in ViewModel.DisplayedSummary.Sections)
                {
                    if (item.Name != sectionName.Text) item.IsExpanded = false;
                }
            }

            // find the parent expander if it's in a claim (based on heirarchy)
            var claimExpander = expander.Parent.Parent.Parent.Parent.Parent.FindByName<Expander>("ClaimExpander");
            var questionView = expander.Content.FindByName<StackLayout>("QuestionView");
            double totalHeight = (questionView.Children.Count) * 40;
            double headerHeight = 10;

            // Null when no element named ClaimExpander is found from that ancestor, so only the
            // section itself is resized.
            if (claimExpander != null)
            {
                var sectionView = claimExpander.Content.FindByName<StackLayout>("SectionView");
                double totalSectionHeight = (sectionView.Children.Count) * 40;

                claimExpander.Content.HeightRequest = totalSectionHeight;

                Device.BeginInvokeOnMainThread(() =>
                {
                    // For example, 2 section rows (80), plus a section with 4 questions (160),
                    // plus 10 gives 250, so the claim grows to fit the opened section.
                    claimExpander.Content.HeightRequest = totalSectionHeight + totalHeight + headerHeight;
                    claimExpander.ForceUpdateSize();
                });
            }

            
            // Question rows count 40 each, with no header allowance here.
            Device.BeginInvokeOnMainThread(() =>
            {
                expander.Content.HeightRequest = totalHeight;
                expander.ForceUpdateSize();
            });
        }
    }
}
