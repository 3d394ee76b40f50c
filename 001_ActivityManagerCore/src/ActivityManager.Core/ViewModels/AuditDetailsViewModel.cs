/*
 * Shows a job's profile fields as an editable list and writes edits back into the job. When the
 * view appears it builds the save toasts, translates each field, and reads bound values out of the
 * selected job by walking dotted property paths with reflection. Saving copies the list back into
 * the job's profile data, pushes each bound value into the job through the same path walk, updates
 * the shared job, runs validation and asks for a server save. A save runs from the save button,
 * when the view disappears (unless ShouldSave was cleared) and when the action-bar timer
 * completes.
 */
using ActivityManager.Core.Constants;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.CommandBinding;
using ActivityManager.Core.Models.DynamicFields;
using ActivityManager.Core.ViewModels.Base;
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using System.Linq;
using Serilog;
using ActivityManager.Core.Models.Job;
using ActivityManager.Core.InternalServices;

namespace ActivityManager.Core.ViewModels
{
    public class AuditDetailsViewModel : AuditBaseViewModel
    {
        bool _actionBarTimerCompleted = false;
        bool _actionBarTimerInit = false;
        TrulyObservableCollection<DynamicFieldModel> dynamicFields;
        bool noDetailsAvalable;

        public AuditDetailsViewModel()
        {
            // Both flags are computed once here, so the arrow buttons stay disabled if the menu
            // had no next or previous view model name when this was built.
            var disableNext = String.IsNullOrEmpty(MenuViewModel.NextViewModel);
            var disableBack = String.IsNullOrEmpty(MenuViewModel.PreviousViewModel);

            // SaveCommand must exist before the button list is built, because the initializer
            // copies the property's current value into the save button.
            SaveCommand = new MvxAsyncCommand<Object>(SaveJob);

            BottomButtons = new ObservableCollection<CommandButton>
            {
                new CommandButton {
                    // The outer buttons navigate through the menu's NavigateCommand, using the
                    // previous or next name as the parameter. The centre Plus button has no
                    // command and is always disabled.
                    Location = LocationEnum.Left,
                    Icon = FontAwesomeIcon.AngleLeft,
                    Command = MenuViewModel.NavigateCommand,
                    CommandParameter = MenuViewModel.PreviousViewModel,
                    Disabled = disableBack
                },
                new CommandButton {
                    Location = LocationEnum.MidLeft,
                    Icon = FontAwesomeIcon.Save,
                    Command = SaveCommand,
                },
                new CommandButton
                {
                    Location = LocationEnum.Center,
                    Icon = FontAwesomeIcon.Plus,
                    Disabled = true
                },
                new CommandButton {
                    Location = LocationEnum.MidRight,
                    Icon = FontAwesomeIcon.Submit,
                    Command = SubmitCommand,
                },
                new CommandButton {
                    Location = LocationEnum.Right,
                    Command = MenuViewModel.NavigateCommand,
                    CommandParameter = MenuViewModel.NextViewModel,
                    Icon = FontAwesomeIcon.AngleRight,
                    Disabled = disableNext
                }
            };
        }

        public override async void ViewAppearing()
        {
            UserDialogs.Instance.ShowLoading(WorkingTranslated);

            var successMsg = await _translationService.GetString("ProfileSaved", "Profile saved").ConfigureAwait(false);

            var errorMessage = await _translationService.GetString("ErrorSavingProfile", "There was a problem saving the profile").ConfigureAwait(false);

            SuccessToast = new ToastConfig(successMsg);
            SuccessToast.SetBackgroundColor(ColorConstants.ToastSuccess);
            SuccessToast.Position = ToastPosition.Bottom;

            FailToast = new ToastConfig(errorMessage);
            FailToast.SetBackgroundColor(ColorConstants.ToastFail);
            FailToast.Position = ToastPosition.Bottom;

            // This starts as true so that both early exits below leave the view in its "no
            // details" state. It only becomes false once profile data is confirmed.
            NoDetailsAvalable = true;
            if (SelectedJob == null)
            {
                Log.Error($"The selected job was null in the ProfileViewModel");
                UserDialogs.Instance.HideLoading();
                return;
            }

            if (SelectedJob.ProfileData == null || SelectedJob.ProfileData.Count == 0)
            {
                Log.Error($"No profile Data for job with id {SelectedJob.JobId}");
                UserDialogs.Instance.HideLoading();
                return;
            }
            NoDetailsAvalable = false;
            var dynamicFields = SelectedJob.ProfileData;
            foreach (var pf in dynamicFields)
            {
                // For a LABEL field (matched case-insensitively) the text to translate is the
                // value, with the current value as fallback. A label whose value is null falls
                // through and gets its title translated instead.
                if (pf.Type.ToUpper() == "LABEL" && pf.Value != null)
                {
                    pf.Value = await _translationService.GetString(pf.LocalisationKey, pf.Value.ToString()).ConfigureAwait(false);
                }
                else
                {
                    pf.Title = await _translationService.GetString(pf.LocalisationKey, pf.Title).ConfigureAwait(false);
                }

                // The binding is applied after translation, so a bound field shows the job's
                // property value rather than translated text.
                if (!string.IsNullOrEmpty(pf.Binding))
                {
                    pf.Value = GetPropValue(pf.Binding, SelectedJob);
                }
            }
            // The list is wrapped only after every field has been processed, so the view receives
            // one change notification.
            DynamicFields = new TrulyObservableCollection<DynamicFieldModel>(dynamicFields);

            // This is only reached when fields were loaded, so the early exits never set it.
            ActionBarTimerInit = true;
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Walks a dotted path one public property at a time. For "Customer.Name" it reads the
        /// job's Customer, then that object's Name. It returns null when a step is null or a
        /// property is missing, which looks the same as a real null value.
        /// </summary>
        public object GetPropValue(string name, object obj)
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
        /// Walks every segment but the last to find the owning object, then sets the last property
        /// on it. For "Customer.Name" it reads Customer and sets Name. A broken path returns false,
        /// but a read-only property or a mismatched value type makes SetValue throw.
        /// </summary>
        public bool SetPropValue(string name, object value, object obj)
        {
            var parts = name.Split('.');

            for (var i = 0; i < parts.Length - 1; i++)
            {
                if (obj == null) { return false; }

                var type = obj.GetType();
                var info = type.GetProperty(parts[i]);
                if (info == null) { return false; }

                obj = info.GetValue(obj, null);
            }
            if (obj == null) { return false; }
            var correctInfo = obj.GetType().GetProperty(parts.Last());
            if (correctInfo == null) { return false; }

            correctInfo.SetValue(obj, value, null);
            return true;
        }

        /// <summary>
        /// Passing false saves without the success toast. ShouldSave is reset afterwards, so the
        /// next disappearance saves again unless it is cleared first.
        /// </summary>
        public override async void ViewDisappeared()
        {
            base.ViewDisappeared();
            if (ShouldSave)
            {
                await SaveJob(false);
            }
            ShouldSave = true;
        }

        public IMvxAsyncCommand<Object> SaveCommand { get; private set; }

        /// <summary>
        /// A bool argument of false suppresses the success toast. True or any non-bool argument
        /// shows it, including the null parameter sent by the save button.
        /// </summary>
        async Task SaveJob(object arg)
        {
            //Kind of a hack, update the value from our observable list to the actual list
            if (SelectedJob != null)
            {
                if (DynamicFields != null)
                {
                    // The job receives a plain List copy of the edited fields in place of the
                    // observable collection.
                    SelectedJob.ProfileData = new List<DynamicFieldModel>(DynamicFields);

                    foreach (var pf in SelectedJob.ProfileData)
                    {
                        if (!string.IsNullOrEmpty(pf.Binding))
                        {
                            SetPropValue(pf.Binding, pf.Value, SelectedJob);
                        }
                    }
                    // The shared job is updated before validation runs, so validation sees the
                    // written-back values.
                    await _sharedVariables.UpdateJob(SelectedJob, false);
                    await RunValidation(null);
                }
                // The server save still runs when no fields were loaded, provided a job is
                // selected.
                ServerSave("AuditDetailsViewModel: SaveJob");
                if (!(arg is Boolean) || (bool)arg)
                {
                    UserDialogs.Instance.Toast(SuccessToast);
                }
                
            }
            else
            {
                UserDialogs.Instance.Toast(FailToast);
            }
        }

        public bool ActionBarTimerCompleted
        {
            get => _actionBarTimerCompleted;
            set
            {
                _actionBarTimerCompleted = value;
                if(value)
                {
                    // Completion triggers a save with true, so the success toast shows. It runs on
                    // the thread pool without being awaited, and unlike the other properties this
                    // setter raises no change notification.
                    Task.Run(async () => { await SaveCommand.ExecuteAsync(true); }).ConfigureAwait(false);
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

        public TrulyObservableCollection<DynamicFieldModel> DynamicFields
        {
            get { return dynamicFields; }
            set
            {
                dynamicFields = value;
                RaisePropertyChanged(() => DynamicFields);
            }
        }       

        /// <summary>
        /// This stays true while there is no selected job or the job has no profile data.
        /// </summary>
        public bool NoDetailsAvalable
        {
            get { return noDetailsAvalable; }
            set
            {
                noDetailsAvalable = value;
                RaisePropertyChanged(() => NoDetailsAvalable);
            }
        }
    }
}
