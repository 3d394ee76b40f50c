/*
 * Code-behind for a notes page shown in the detail area of a master-detail layout; it passes a
 * completed note to the view model and blocks back navigation.
 */
using System;
using Xamarin.Forms.Xaml;
using ActivityManager.Core.ViewModels;
using MvvmCross.Forms.Presenters;
using MvvmCross.Forms.Presenters.Attributes;
using ActivityManager.Core.Constants;
using ActivityManager.Core.Models.Note;
using ActivityManager.UI.CustomControls;

namespace ActivityManager.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail)]
    public partial class NotesView
    {
        public NotesView()
        {
            InitializeComponent();
        }

        public new NotesViewModel ViewModel
        {
            get => (NotesViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        public async void ClickedCompleteNote(object sender, EventArgs e)
        {
            // With no list selection the cast yields null, which is passed on.
            var selectedNote = (NoteModel)NoteList.SelectedItem;
            await ViewModel?.CompleteNoteCommand.ExecuteAsync(selectedNote);
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the page stays.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;
    }
}
