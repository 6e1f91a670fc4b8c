/*
 * Runs a step-by-step error report flow. A background load fetches a tree of ErrorOption from the
 * get service, and its root becomes CurrentErrorOption. Each selection adds a breadcrumb entry to
 * SelectedErrorOptions and steps one level down. A removal steps back through the entry's
 * PreviousOption. When an option with no children but an ErrorReport is reached, the option list
 * is hidden and a fresh ErrorReportFormItem is created. The camera and position commands then fill
 * that form. ErrorReportCommand either submits the form through the send service, dials the
 * contact directly or opens it in a browser, depending on the report type.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Linq;
using Xamarin;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using ObveDex.Resources;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms.Maps;
using System.IO;
using ObveDex.Analytics;
using ObveDex.Core.Models.AppItems;
using Microsoft.AppCenter.Crashes;

namespace ObveDex.ViewModels
{
    public class ErrorReportViewModel : BaseViewModel
    {
        public override void OnInitialize()
        {
            base.OnInitialize();
            // Returns at once; the options tree arrives later on the main thread, so
            // CurrentErrorOption is null until then.
            LoadErrorOptions();
            try
            {
                var firebaseService = DependencyService.Get<IFirebaseAnalyticsService>();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Each command is created on its first read and cached in its field, so bindings get the
        /// same instance every time.
        /// </summary>
        ICommand selectErrorOptionCommand;
        public ICommand SelectErrorOptionCommand =>
            selectErrorOptionCommand ?? (selectErrorOptionCommand = new Command<object>((param) =>
            {
                // A null parameter or one that is not an ErrorOption is ignored, and so is a
                // disabled option.
                var option = param as ErrorOption;
                if (option == null)
                    return;
                if (option.IsDisabled)
                    return;
                
                IsSelectedOptionsVisible = true;
                IsKnownIssuesVisible = false;
                // Every earlier breadcrumb is disabled, so only the entry added next stays
                // enabled. RemoveErrorOptionCommand re-enables the new last entry after a removal.
                SelectedErrorOptions.ForEach(x => x.IsDisabled = true);
                // The breadcrumb mixes the level being left (question, Id, sibling Options) with
                // the chosen option's title, icon and group. PreviousOption keeps that level so a
                // removal can return to it.
                SelectedErrorOptions.Add(new ErrorOption
                {
                    Question = CurrentErrorOption.Question,
                    Id = CurrentErrorOption.Id,
                    IconSource = option.IconSource,
                    Title = option.Title,
                    PreviousOption = CurrentErrorOption,
                    Options = CurrentErrorOption.Options,
                    GroupId = option.GroupId
                });

                CurrentErrorOption = option;
                // A leaf is an option with null or empty Options and a report. An option with
                // neither leaves the option list visible and shows no form.
                if (option.Options?.Any() != true && option.ErrorReport != null)
                {
                    IsOptionsVisible = false;
                    CurrentResponseType = option.ErrorReport.Type;
                    ErrorReportFormItem = new ErrorReportFormItem();
                }
                
            }));

        ICommand removeErrorOptionCommand;
        public ICommand RemoveErrorOptionCommand =>
            removeErrorOptionCommand ?? (removeErrorOptionCommand = new Command<object>((param) =>
            {
                var option = param as ErrorOption;
                if (option == null)
                    return;

                // Trace: root → A → B gives entries [eA(prev=root), eB(prev=A)]. Removing eB
                // re-enables eA and sets the current level back to A.
                SelectedErrorOptions.Remove(option);
                if (SelectedErrorOptions?.Any() == true)
                {
                    SelectedErrorOptions.Last().IsDisabled = false;
                    CurrentErrorOption = option.PreviousOption;
                }
                else
                {
                    // Back at the top level, the known-issues flag is recomputed from whether any
                    // root option is disabled, not from the KnownIssues flag used at load time.
                    IsKnownIssuesVisible = errorOptions.Options.Any(x => x.IsDisabled);
                    IsSelectedOptionsVisible = false;
                    CurrentErrorOption = errorOptions;
                }
                // Both branches discard the form, so any description, photo or position entered so
                // far is lost.
                ErrorReportFormItem = null;
                CurrentResponseType = null;
                IsOptionsVisible = true;
            }));

        ICommand cancelCommand;
        public ICommand CancelCommand =>
            cancelCommand ?? (cancelCommand = new Command(async () =>
            {
                await Navigation.PopAsync();
            }));

        ICommand errorReportCommand;
        public ICommand ErrorReportCommand =>
            errorReportCommand ?? (errorReportCommand = new Command(async () =>
            {
                // Does nothing unless the current option carries a report definition.
                if (CurrentErrorOption.ErrorReport == null)
                    return;

                switch (CurrentErrorOption.ErrorReport.Type)
                {
                    // These three types all submit the filled form through SendErrorReportAsync.
                    case Core.Models.Enums.ErrorReportType.Phone:
                    case Core.Models.Enums.ErrorReportType.Website:
                    case Core.Models.Enums.ErrorReportType.Email:
                        await SendErrorReportAsync();
                        break;
                    // Dials the report's contact at once without a form; a dialer failure is shown
                    // in the exception dialog.
                    case Core.Models.Enums.ErrorReportType.QuickPhone:
                        try
                        {
                            // quick call no form
                            PhoneDialer.Open(CurrentErrorOption.ErrorReport.Contact);
                        }
                        catch (Exception ex)
                        {
                            ShowExceptionDialog(ex);
                        }
                        
                        break;
                    // The contact string is opened as a link in the system browser. This branch
                    // has no try/catch, unlike the dial branch.
                    case Core.Models.Enums.ErrorReportType.Link:
                        var uri = CurrentErrorOption.ErrorReport.Contact;
                        await Browser.OpenAsync(uri, new BrowserLaunchOptions
                        {
                            TitleMode = BrowserTitleMode.Default,
                            LaunchMode = BrowserLaunchMode.SystemPreferred,
                            PreferredControlColor = Color.White,
                            PreferredToolbarColor = Color.FromHex("#3C1053")
                        });
                        break;
                }

            }));

        ICommand cameraCommand;
        public ICommand CameraCommand =>
            cameraCommand ?? (cameraCommand = new Command(() =>
            {
                // Runs on the main thread because the permission prompts and the camera UI need
                // it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // Requests permission only when it is not already granted, then checks the
                        // result again. A refusal offers the settings page and always ends the
                        // command.
                        var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
                        if (cameraStatus != Xamarin.Essentials.PermissionStatus.Granted)
                        {
                            cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
                        }
                        if (cameraStatus != Xamarin.Essentials.PermissionStatus.Granted)
                        {
                            var res = await ShowConfirmAsync(Strings.Permission_Denied_Camera_Message, Strings.Permission_Denied_Camera_Title, Strings.Gen_Settings, Strings.Gen_Cancel);
                            if (res)
                            {
                                ObveDex.Core.ComponentContainer.Current.Resolve<ISettingsService>().OpenSettings();
                            }
                            return;
                        }
                        // Storage permission goes through Plugin.Permissions, a different API and
                        // status type from the Essentials camera check above.
                        var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
                        if (storageStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                        {
                            storageStatus = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                        }
                        if (storageStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                        {
                            var res = await ShowConfirmAsync(Strings.Permission_Denied_Camera_Message, "Tillgång till medialagring", Strings.Gen_Settings, Strings.Gen_Cancel);
                            if (res)
                            {
                                ObveDex.Core.ComponentContainer.Current.Resolve<ISettingsService>().OpenSettings();
                            }
                            return;
                        }

                        // The media plugin must be initialized before its availability flags are
                        // read.
                        await CrossMedia.Current.Initialize();
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            var res = await ShowConfirmAsync(Strings.Permission_Denied_Camera_Message, Strings.Permission_Denied_Camera_Title, Strings.Gen_Settings, Strings.Gen_Cancel);
                            if (res)
                            {
                                ObveDex.Core.ComponentContainer.Current.Resolve<ISettingsService>().OpenSettings();
                            }
                            return;
                        }

                        var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                        {
                            Name = "Test.jpg",
                            Directory = "Sample",
                            PhotoSize = PhotoSize.Medium,
                            CompressionQuality = 75
                        });

                        // A null file means no photo was taken, for example when the user cancels;
                        // the form is left unchanged.
                        if (file == null)
                            return;

                        using (var memory = new MemoryStream())
                        using (var stream = file.GetStream())
                        {
                            await stream.CopyToAsync(memory);
                            stream.Close();
                            // Requires a form created by a leaf selection; with none, the null
                            // access lands in the catch and shows the dialog.
                            ErrorReportFormItem.Attachment = memory.ToArray();
                            ErrorReportFormItem.HasPhoto = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowExceptionDialog(ex);
                    }
                });
            }));

        ICommand positionCommand;
        public ICommand PositionCommand =>
            positionCommand ?? (positionCommand = new Command(async () =>
            {
                // Guards against pushing the picker twice on a double tap; the flag is cleared in
                // finally once PushAsync has completed or failed.
                if (isNavigating) return;
                isNavigating = true;
                try
                {
                    // The callback reads ErrorReportFormItem when it runs, so it writes into
                    // whichever form is current then, not the one that existed at push time.
                    Action<Position> callback = (Position position) =>
                    {
                        ErrorReportFormItem.Latitude = position.Latitude;
                        ErrorReportFormItem.Longitude = position.Longitude;
                        ErrorReportFormItem.HasPosition = true;
                    };
                    
                    await Navigation.PushAsync(ViewContainer.Current.CreatePage<MapPositionPickerViewModel>(new MapPositionPickerViewModel(callback)));
                    
                }
                catch (Exception ex)
                {
                    ex.Print();
                }
                finally
                {
                    isNavigating = false;
                }
            }));

        ICommand phoneTextChangedCommand;
        public ICommand PhoneTextChangedCommand =>
            phoneTextChangedCommand ?? (phoneTextChangedCommand = new Command(() =>
            {
                // Marks the phone field valid again as soon as the user types.
                if (ErrorReportFormItem?.Phone != null)
                {
                    ErrorReportFormItem.Phone.IsValid = true;
                }
                
            }));

        private async Task SendErrorReportAsync()
        {
            // IsBusy blocks overlapping submits, and a phone value that fails Validate stops the
            // submit before anything is sent.
            if (IsBusy)
                 return;

            if (!ErrorReportFormItem.Phone.Validate())
                return;

            IsBusy = true;
            try
            {
                var reportItem = new SendErrorReportItem
                {
                    Attachment = ErrorReportFormItem.Attachment,
                    Description = ErrorReportFormItem.Description,
                    Phone = ErrorReportFormItem.Phone.Value,
                    Contact = CurrentErrorOption.ErrorReport.Contact,
                    Errorflow = SelectedErrorOptions.Select(x => x.Title).ToArray(),
                    GroupId = SelectedErrorOptions.FirstOrDefault(x => x.IsSubscriptionItem)?.GroupId,
                    Latitude = ErrorReportFormItem.Latitude,
                    Longitude = ErrorReportFormItem.Longitude
                };
                var response = await this.sendErrorReportService.SendErrorReportAsync(reportItem);
                // The server's messages are shown for both outcomes, but only success leaves the
                // page; the analytics event is logged after the pop.
                if (response.IsSuccess)
                {
                    ShowAlert(response.StatusMessage, response.StatusHeaderMessage, "Ok");
                    await Navigation.PopAsync();
                    FirebaseAnalyticsService.LogEvent("send_error_report", "result", "success");
                }
                else
                {
                    ShowAlert(response.StatusMessage, response.StatusHeaderMessage, "Ok");
                    FirebaseAnalyticsService.LogEvent("send_error_report", "result", "failed");
                }
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        bool isNavigating;

        /// <summary>
        /// IsLoading blocks a second concurrent load. The fetch runs on a worker thread, and the
        /// results are applied on the main thread.
        /// </summary>
        private void LoadErrorOptions()
        {
            if (IsLoading)
                return;

            IsLoading = true;
            
            Task.Run(async () =>
            {
                try
                {
                    var response = await this.errorReportService.GetErrorOptionsAsync();
                    
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        errorOptions = new ErrorOption(response);
                        // Known issues are shown when any top-level option has KnownIssues set; a
                        // null option list hides them.
                        IsKnownIssuesVisible = response.Options?.Any(x => x.KnownIssues) == true;
                        CurrentErrorOption = errorOptions;
                        IsOptionsVisible = true;
                    });
                }
                catch (Exception ex)
                {
                    ex.Print();
                    Device.BeginInvokeOnMainThread(() => ShowExceptionDialog(ex));
                }
                finally
                {
                    // Cleared on the worker thread, possibly before the queued main-thread update
                    // has run.
                    IsLoading = false;
                }
            });
        }

        bool isSelectedOptionsVisible;
        public bool IsSelectedOptionsVisible
        {
            get => isSelectedOptionsVisible;
            private set => Set(ref isSelectedOptionsVisible, value);
        }

        bool isKnownIssuesVisible;
        public bool IsKnownIssuesVisible
        {
            get => isKnownIssuesVisible;
            private set => Set(ref isKnownIssuesVisible, value);
        }

        bool isOptionsVisible;
        public bool IsOptionsVisible
        {
            get => isOptionsVisible;
            private set => Set(ref isOptionsVisible, value);
        }
        
        Core.Models.Enums.ErrorReportType? currentResponseType;
        public Core.Models.Enums.ErrorReportType? CurrentResponseType
        {
            get => currentResponseType;
            set => Set(ref currentResponseType, value);
        }

        ErrorReportFormItem errorReportFormItem;
        public ErrorReportFormItem ErrorReportFormItem
        {
            get => errorReportFormItem;
            // Also raises PropertyChanged for PhoneTextChangedCommand so that bindings re-evaluate
            // it against the new form.
            set => Set(ref errorReportFormItem, value, () => RaisePropertyChanged(nameof(PhoneTextChangedCommand)));
        }

        ObservableCollection<ErrorOption> selectedErrorOptions = new ObservableCollection<ErrorOption>();
        ErrorOption currentErrorOption;
        public ErrorOption CurrentErrorOption
        {
            get => currentErrorOption;
            private set => Set(ref currentErrorOption, value, () => RaisePropertyChanged(nameof(SelectErrorOptionCommand)));
        }

        public ObservableCollection<ErrorOption> SelectedErrorOptions
        {
            get => selectedErrorOptions;
            private set => Set(ref selectedErrorOptions, value, () => {
                RaisePropertyChanged(nameof(SelectErrorOptionCommand));
                RaisePropertyChanged(nameof(RemoveErrorOptionCommand));
            });
        }

        /// <summary>
        /// The tree's root, kept so that a removal of the last breadcrumb can return to the top
        /// level.
        /// </summary>
        ErrorOption errorOptions;
        readonly IGetErrorReportService errorReportService;
        readonly ISendErrorReportService sendErrorReportService;

        bool isLoading;
        public bool IsLoading
        {
            get => isLoading;
            set => Set(ref isLoading, value);
        }

        /// <summary>
        /// Both services are resolved from the component container here, so they must be registered
        /// before this view model is created.
        /// </summary>
        public ErrorReportViewModel()
        {
            errorReportService = ComponentContainer.Current.Resolve<IGetErrorReportService>();
            sendErrorReportService = ComponentContainer.Current.Resolve<ISendErrorReportService>();
        }
    }
}
