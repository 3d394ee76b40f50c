/*
 * Profile page view model. When the view appears, it translates each profile field of the selected
 * job, fills bound fields from the job's own properties through dotted-path reflection, and
 * exposes them as DynamicFields. Saving copies the edited fields back onto the job through the
 * same paths, updates the job through the shared variables and starts a server save. A save can be
 * started by the Save button, by Submit before the flow's SubmitCommand, by the action bar timer
 * completing, or by the view disappearing while ShouldSave is true.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ActivityManager.Core.Constants;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.DynamicFields;
using ActivityManager.Core.ViewModels.Base;
using MvvmCross.Commands;
using Serilog;

namespace ActivityManager.Core.ViewModels
{
    public class ProfileViewModel : ActivityBaseViewModel
    {
        /// <summary>
        /// Re-entry guard for SaveJob. It is set while a save runs, and a second call during that
        /// time shows the fail toast.
        /// </summary>
        private bool _saving;
        
        private bool _actionBarTimerCompleted;
        private bool _actionBarTimerInit;
        private TrulyObservableCollection<DynamicFieldModel> dynamicFields;
        private bool noDetailsAvalable;

        public ProfileViewModel()
        {
            // A null or empty menu target disables the matching arrow button. This is read once
            // here, so later changes to MenuViewModel do not update the buttons.
            var noNextPage = string.IsNullOrEmpty(MenuViewModel.NextViewModel);
            var noPreviousPage = string.IsNullOrEmpty(MenuViewModel.PreviousViewModel);

            SaveCommand = new MvxAsyncCommand<object>(SaveJob);
            CustomSubmitCommand = new MvxAsyncCommand<object>(Submit);
            
            // Setup the bottom buttons
            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton
                {
                    Location = LocationEnum.Left,
                    Icon = FontAwesomeIcon.AngleLeft,
                    Command = MenuViewModel.NavigateCommand, CommandParameter = MenuViewModel.PreviousViewModel,
                    Disabled = noPreviousPage
                },
                new CommandButton
                {
                    Location = LocationEnum.MidLeft,
                    Icon = FontAwesomeIcon.Save,
                    Command = SaveCommand
                },
                new CommandButton
                {
                    Location = LocationEnum.Center,
                    Icon = FontAwesomeIcon.Plus,
                    Disabled = true,
                },
                new CommandButton
                {
                    Location = LocationEnum.MidRight,
                    Icon = FontAwesomeIcon.Submit,
                    Command = CustomSubmitCommand
                },
                new CommandButton
                {
                    Location = LocationEnum.Right,
                    Command = MenuViewModel.NavigateCommand,
                    CommandParameter = MenuViewModel.NextViewModel,
                    Icon = FontAwesomeIcon.AngleRight,
                    Disabled = noNextPage
                },
            };
            
        }
        public override async void ViewAppearing()
        {
            // Show the wait screen
            base.ViewAppearing();
            // The loading dialog must be hidden on every exit, so each early return below calls
            // HideLoading itself.
            UserDialogs.Instance.ShowLoading(WorkingTranslated);
            
            // Set up the save toasts
            SuccessToast = new ToastConfig(PageSavedTranslated);
            SuccessToast.SetBackgroundColor(ColorConstants.ToastSuccess);
            SuccessToast.Position = ToastPosition.Bottom;
            // Both toasts show at the bottom with a duration of 1000.
            SuccessToast.SetDuration(1000);
            
            FailToast = new ToastConfig(ErrorSavingPageTranslated);
            FailToast.SetBackgroundColor(ColorConstants.ToastFail);
            FailToast.Position = ToastPosition.Bottom;
            FailToast.SetDuration(1000);
            
            
            // Assume there are none
            NoDetailsAvalable = true;

            // if ther's ne job selected, kill evth :D
            if (SelectedJob == null)
            {
                Log.Error("The selected job was null in the ProfileViewModel");
                UserDialogs.Instance.HideLoading();
                return;
            }

            // With null or empty ProfileData, NoDetailsAvalable stays true and DynamicFields keeps
            // its previous value.
            if (SelectedJob.ProfileData == null || SelectedJob.ProfileData.Count == 0)
            {
                Log.Error($"No profile Data for job with id {SelectedJob.JobId}");
                UserDialogs.Instance.HideLoading();
                return;
            }
            // there are
            NoDetailsAvalable = false;
            
            // Find every Value where Type = "LABEL" to add the translated value to that
            var data = SelectedJob.ProfileData;

            foreach (var field in data)
            {
                // The type test ignores case, since it compares after ToUpper. LABEL fields with a
                // value get that value translated, passing the current value as the second
                // argument. Every other field gets its title translated.
                if (field.Type.ToUpper() == "LABEL" && field.Value != null)
                    field.Value = await _translationService.GetString(field.LocalisationKey, field.Value.ToString())
                        .ConfigureAwait(false);
                else
                    field.Title = await _translationService.GetString(field.LocalisationKey, field.Title)
                        .ConfigureAwait(false);

                // Unbound fields keep their translated values. A bound field's value is then
                // replaced by the job property it names, even for a LABEL field whose value was
                // just translated.
                if (string.IsNullOrEmpty(field.Binding)) continue;
                
                    field.Value = GetPropValue(field.Binding, SelectedJob);
            }
            // Create new oberservable collection with the data
            DynamicFields = new TrulyObservableCollection<DynamicFieldModel>(data);
            
            // This is set only after DynamicFields is assigned, so the view is notified once the
            // fields exist.
            ActionBarTimerInit = true;
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Walks a dotted path one public property at a time. For example, "Customer.Name" reads
        /// obj.Customer and then its Name. It returns null instead of throwing when an intermediate
        /// value is null or a segment names no property, so a bad binding simply yields a null
        /// field value.
        /// </summary>
        public object GetPropValue(String name, object obj)
        {
            foreach (var part in name.Split('.'))
            {
                if (obj == null) { return null; }

                var type = obj.GetType();
                var info = type.GetProperty(part);
                if (info == null) { return null; }

                obj = info.GetValue(obj, null);
            }
            return obj;
        }

        /// <summary>
        /// Mirror of GetPropValue. It reads every segment but the last, then sets the last one on
        /// the object it reached. For "Customer.Name" it reads Customer and sets its Name, and for
        /// a single segment it sets the property on obj directly. It returns false with nothing
        /// changed when the path breaks.
        /// </summary>
        public bool SetPropValue(String name, object value, object obj)
        {
            var split = name.Split('.');
            for (int i = 0; i < split.Length - 1; i++)
            {
                if (obj == null) { return false; }

                var type = obj.GetType();
                var info = type.GetProperty(split[i]);
                if (info == null) { return false; }

                obj = info.GetValue(obj, null);
            }
            
            if (obj == null) { return false; }

            var nextInfo = obj.GetType().GetProperty(split[split.Length - 1]);
            if (nextInfo == null) { return false; }

            nextInfo.SetValue(obj, value, null);
            return true;
        }

        public bool ActionBarTimerCompleted
        {
            get => _actionBarTimerCompleted;
            set
            {
                _actionBarTimerCompleted = value;
                // Setting true starts a background save with argument false, which suppresses the
                // success toast. The task is not awaited, so the setter returns at once. Unlike
                // ActionBarTimerInit, this setter raises no property change.
                if (value)
                {
                    Task.Run(async () =>
                    {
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

        public override async void ViewDisappeared()
        {
            // ShouldSave is reset to true after every disappearance, so the next visit saves by
            // default unless something clears it again.
            if (ShouldSave)
            {
                // only if the user has changed stuff we should save
                await SaveJob(false);
            }
            ShouldSave = true;
            
            base.ViewDisappeared();
        }

        public IMvxAsyncCommand<object> SaveCommand { get; private set; }
        private async Task SaveJob(object arg)
        {
            // A missing job or an overlapping save both fall into the fail toast below.
            if (SelectedJob != null && !_saving)
            {
                _saving = true;
                if (DynamicFields != null)
                {
                    // The job's ProfileData is replaced with a list copy of the displayed fields.
                    // Each bound field's value is then pushed back onto the matching job property,
                    // the reverse of the load in ViewAppearing.
                    SelectedJob.ProfileData = DynamicFields.ToList();
                    
                    // fresh update the job object
                    foreach (var field in SelectedJob.ProfileData)
                    {
                        if (!string.IsNullOrEmpty(field.Binding))
                        {
                            SetPropValue(field.Binding, field.Value, SelectedJob);
                        }
                    }
                    
                    await _sharedVariables.UpdateJob(SelectedJob, false);
                    ServerSave(nameof(ProfileViewModel) + ": " + nameof(SaveJob)); // async
                }

                _saving = false;
                // Only a boolean false skips the success toast. The Save button has no
                // CommandParameter and Submit passes null, so both of those show it.
                if(arg is bool && !(bool)arg) return;
                UserDialogs.Instance.Toast(SuccessToast);
            }
            else
            {
                UserDialogs.Instance.Toast(FailToast);
            }
        }

        public IMvxAsyncCommand<object> CustomSubmitCommand { get; private set; }
        /// <summary>
        /// The save is awaited before the flow's SubmitCommand, so the job is already updated when
        /// the page is submitted.
        /// </summary>
        private async Task Submit(object arg)
        {
            // save everything
            await SaveCommand.ExecuteAsync(null);
            // submit this page in the flow
            await SubmitCommand.ExecuteAsync(null);
        }
        
        
        
        // View
        public TrulyObservableCollection<DynamicFieldModel> DynamicFields
        {
            get => dynamicFields;
            set
            {
                dynamicFields = value;
                RaisePropertyChanged(() => DynamicFields);
            }
        }
        
        /// <summary>
        /// This is true from the start of each ViewAppearing call and becomes false only once the
        /// job has profile data.
        /// </summary>
        public bool NoDetailsAvalable
        {
            get => noDetailsAvalable;
            set
            {
                noDetailsAvalable = value;
                RaisePropertyChanged(() => NoDetailsAvalable);
            }
        }
        
    }
}
