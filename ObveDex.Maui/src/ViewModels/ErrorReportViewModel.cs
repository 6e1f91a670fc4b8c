/*
 * Drives a fault report page as a walk through three trees of options: faults inside the grid,
 * faults in other places, and faults outside the grid. On start it loads the three roots from
 * IGetErrorReportService. It keeps each root apart from the level currently shown, so the walk can
 * be reset. Each choice adds a breadcrumb to SelectedErrorOptions and moves the shown level down
 * one step, and removing a breadcrumb moves it back up. Reaching a leaf that carries an
 * ErrorReport opens a fresh form, which the photo, map and phone commands fill. ErrorReportCommand
 * then sends the form, dials a number or opens a page, depending on the report type.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using ObveDex.Core;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.Resources;

namespace ObveDex.Maui.ViewModels;

public class ErrorReportViewModel : BaseViewModel
{
    /// <summary>
    /// Raised when the phone entry fails Validate in SendErrorReportAsync, so the view can flag the
    /// field.
    /// </summary>
    private bool _showWarning = false;
    private ICommand selectInsideNetErrorOptionCommand;
    private ICommand selectOtherPlaceErrorOptionCommand;
    private ICommand removeErrorOptionCommand;
    private ICommand cancelCommand;
    private ICommand errorReportCommand;
    private ICommand cameraCommand;
    private ICommand pickPhotoCommand;
    private ICommand positionCommand;
    private ICommand phoneTextChangedCommand;
    private ICommand emailChangedCommand;
    /// <summary>
    /// Flags bound by the view for the breadcrumb list, for each of the three trees, and for the
    /// option list of the current level.
    /// </summary>
    private bool _isSelectedOptionsVisible;
    private bool _isInsideNetVisible;
    private bool _isOtherPlaceVisible;
    private bool _isOutsideNetVisible;
    private bool _isOptionsVisible;
    /// <summary>
    /// Report type of the leaf reached, set on a leaf choice and reset to null whenever a
    /// breadcrumb is removed.
    /// </summary>
    private Core.Models.Enums.ErrorReportType? _currentResponseType;
    /// <summary>
    /// Form for the leaf reached. A new one is made on each leaf choice and it is set to null on
    /// every removal, so a photo, position or text never carries over to another leaf.
    /// </summary>
    private ErrorReportFormItem _errorReportFormItem;
    /// <summary>
    /// Level currently shown in the grid tree. It moves down to the chosen option and back to a
    /// breadcrumb's PreviousOption on removal.
    /// </summary>
    private ErrorOption _insideNetErrorOption;
    /// <summary>
    /// Last option chosen in either tree. ErrorReportCommand and SendErrorReportAsync read its
    /// ErrorReport.
    /// </summary>
    private ErrorOption _currentErrorOption;
    private ErrorOption _otherPlaceErrorOption;
    private ErrorOption _outsideNetErrorOption;
    private bool _isLoading;
    /// <summary>
    /// Roots as loaded, kept apart from the shown levels above, so RemoveErrorOptionCommand can
    /// return to the top when the last breadcrumb goes.
    /// </summary>
    private ErrorOption _insideNetErrorOptions;
    private ErrorOption _outsideNetErrorOptions;
    private ErrorOption _otherPlaceErrorOptions;
    /// <summary>
    /// Guards PositionCommand so a second tap cannot start another navigation while one is in
    /// progress.
    /// </summary>
    private bool isNavigating;
    private readonly IGetErrorReportService _errorReportService;
    private readonly ISendErrorReportService _sendErrorReportService;

    public ErrorReportViewModel(IGetErrorReportService getErrorReportService, ISendErrorReportService sendErrorReportService)
    {
        _errorReportService = getErrorReportService;
        _sendErrorReportService = sendErrorReportService;
    }
    /// <summary>
    /// Declared async void because it overrides a void hook, so nothing above can await it and
    /// every failure has to be caught here.
    /// </summary>
    public override async void OnInitialize()
    {
        try
        {
            base.OnInitialize();
            await LoadAllDataAsync();
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex, true);
        }
    }

    /// <summary>
    /// Loads the three roots one after another. Each loader catches its own errors, so a failing
    /// source leaves its tree unset while the others still load. The finally block then sets
    /// visibility and last-item flags from whatever arrived, and clears IsLoading so a later call
    /// can run.
    /// </summary>
    private async Task LoadAllDataAsync()
    {
        // A second call while loading returns at once rather than loading the roots twice.
        if (IsLoading)
            return;
        try
        {
            IsLoading = true;
            await LoadErrorOptions();
            await LoadErrorOptionsOtherPlaces();
            await LoadErrorOptionsOutsideNet();
        }
        catch (Exception ex)
        {
            ex.Print();
            Logger.LogException(ex, GetType().ToString());
        }
        finally
        {
            SetVisibility();
            SetOptionsPositionValues();
            IsLoading = false;
        }
    }

    /// <summary>
    /// Shows a tree only when its current level has at least one option. A null level, or a null or
    /// empty Options list, counts as none.
    /// </summary>
    private void SetVisibility()
    {
        if (InsideNetErrorOption?.Options?.Any() ?? false)
        {
            IsOptionsVisible = true;
            IsInsideNetVisible = true;
        }
        else
        {
            IsOptionsVisible = false;
            IsInsideNetVisible = false;
        }

        if (OtherPlaceErrorOption?.Options?.Any() ?? false)
        {
            IsOtherPlaceVisible = true;
            IsOptionsVisible = true;
        }
        else
        {
            IsOtherPlaceVisible = false;
            IsOptionsVisible = IsInsideNetVisible;
        }
        if (OutsideNetErrorOption?.Options?.Any() ?? false)
        {
            IsOutsideNetVisible = true;
        }
        else
        {
            IsOutsideNetVisible = false;
        }
    }

    /// <summary>
    /// Marks the last option of each tree's current level with that tree's flag. For example, a
    /// level with three options gets the flag on its third. A null Options list is skipped, and an
    /// empty one matches neither branch, so nothing is marked.
    /// </summary>
    private void SetOptionsPositionValues()
    {
        var firstItem = InsideNetErrorOption?.Options?.FirstOrDefault();
        var lastItem = InsideNetErrorOption?.Options?.LastOrDefault();
        var firstItem2 = OutsideNetErrorOption?.Options?.FirstOrDefault();
        var lastItem2 = OutsideNetErrorOption?.Options?.LastOrDefault();
        var firstItem3 = OtherPlaceErrorOption?.Options?.FirstOrDefault();
        var lastItem3 = OtherPlaceErrorOption?.Options?.LastOrDefault();

        if (InsideNetErrorOption?.Options != null)
        {
            if (InsideNetErrorOption.Options.Count > 1)
            {
                lastItem.IsLastItemCurrentOption = true;
            }
            else if (InsideNetErrorOption.Options.Count == 1 && lastItem == firstItem)
            {
                lastItem.IsLastItemCurrentOption = true;
            }
        }
        if (OutsideNetErrorOption?.Options != null)
        {
            if (OutsideNetErrorOption.Options.Count > 1)
            {
                lastItem2.IsLastItemOutsideOption = true;
            }
            else if (OutsideNetErrorOption.Options.Count == 1 && lastItem2 == firstItem2)
            {
                lastItem2.IsLastItemOutsideOption = true;
            }
        }
        if (OtherPlaceErrorOption?.Options != null)
        {
            if (OtherPlaceErrorOption.Options.Count > 1)
            {
                lastItem3.IsLastItemOtherPlaceOption = true;
            }
            else if (OtherPlaceErrorOption.Options.Count == 1 && lastItem3 == firstItem3)
            {
                lastItem3.IsLastItemOtherPlaceOption = true;
            }
        }
    }

    /// <summary>
    /// Handles a choice in the grid tree: it records a breadcrumb, moves the shown level to the
    /// choice, and opens the form when the choice is a report leaf.
    /// </summary>
    public ICommand SelectInsideNetErrorOptionCommand =>
        selectInsideNetErrorOptionCommand ?? (selectInsideNetErrorOptionCommand = new Command((param) =>
        {
            try
            {
                var errorOption = param as ErrorOption;
                // A parameter that is null or not an ErrorOption is ignored, and so is a disabled
                // option.
                if (errorOption == null)
                    return;
                if (errorOption.IsDisabled)
                    return;

                // A choice in the grid tree hides the other two trees until the walk returns to
                // the top.
                IsSelectedOptionsVisible = true;
                IsOptionsVisible = true;
                IsInsideNetVisible = true;
                IsOutsideNetVisible = false;
                IsOtherPlaceVisible = false;


                //Add previous option to selections
                SelectedErrorOptions.All(x => x.IsDisabled = true);
                // The All call above works as a loop: its lambda sets IsDisabled and returns true,
                // so All visits and disables every earlier breadcrumb. The new breadcrumb copies
                // the question, id and options of the level being left, plus the title, icon and
                // group of the choice. It keeps that level in PreviousOption, which is what
                // removal restores.
                SelectedErrorOptions.Add(new ErrorOption
                {
                    Question = InsideNetErrorOption.Question,
                    Id = InsideNetErrorOption.Id,
                    IconSource = errorOption.IconSource,
                    Title = errorOption.Title,
                    PreviousOption = InsideNetErrorOption,
                    Options = InsideNetErrorOption.Options,
                    GroupId = errorOption.GroupId
                });
                // The chosen option becomes the shown level, so its children are listed next.
                CurrentErrorOption = errorOption;
                InsideNetErrorOption = errorOption;

                // An empty child list hides the option list even without a report. A null list
                // leaves it shown unless the leaf check below applies.
                if (errorOption.Options?.Count == 0)
                {
                    IsOptionsVisible = false;
                }
                // Leaf test: null Options gives true through ??, and an empty list makes !Any()
                // true. In either case, if a report is attached, the form opens with a fresh
                // ErrorReportFormItem and CurrentResponseType taken from the report.
                if ((!errorOption.Options?.Any() ?? true) && errorOption.ErrorReport != null)
                {
                    IsOptionsVisible = false;
                    CurrentResponseType = errorOption.ErrorReport.Type;
                    ErrorReportFormItem = new ErrorReportFormItem();
                }
                // Recomputes the last-item flags for the new level.
                SetOptionsPositionValues();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
        }));

    /// <summary>
    /// Same walk as the grid command, but for the other-places tree. The choice and its breadcrumb
    /// are flagged IsOtherOption, which tells RemoveErrorOptionCommand which tree to restore.
    /// </summary>
    public ICommand SelectOtherPlaceErrorOptionCommand =>
        selectOtherPlaceErrorOptionCommand ?? (selectOtherPlaceErrorOptionCommand = new Command((param) =>
        {
            try
            {
                var errorOption = param as ErrorOption;
                if (errorOption == null)
                    return;
                if (errorOption.IsDisabled)
                    return;

                IsSelectedOptionsVisible = true;
                IsOtherPlaceVisible = true;
                IsInsideNetVisible = false;
                IsOutsideNetVisible = false;

                errorOption.IsOtherOption = true;
                //Add previous option to selections
                SelectedErrorOptions.All(x => x.IsDisabled = true);
                SelectedErrorOptions.Add(new ErrorOption
                {
                    Question = OtherPlaceErrorOption.Question,
                    Id = OtherPlaceErrorOption.Id,
                    IconSource = errorOption.IconSource,
                    Title = errorOption.Title,
                    IsOtherOption = true,
                    PreviousOption = OtherPlaceErrorOption,
                    Options = OtherPlaceErrorOption.Options,
                    GroupId = errorOption.GroupId
                });
                CurrentErrorOption = errorOption;
                OtherPlaceErrorOption = errorOption;

                // Unlike the grid command, the option list stays shown for an empty child list and
                // is hidden only when a report leaf is reached.
                IsOptionsVisible = true;

                if ((!errorOption.Options?.Any() ?? true) && errorOption.ErrorReport != null)
                {
                    IsOptionsVisible = false;
                    CurrentResponseType = errorOption.ErrorReport.Type;
                    ErrorReportFormItem = new ErrorReportFormItem();
                }

                SetOptionsPositionValues();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
        }));

    /// <summary>
    /// Steps back by removing a breadcrumb. If any remain, the new last one is enabled again, and
    /// the tree named by the removed breadcrumb's IsOtherOption returns to its PreviousOption. If
    /// none remain, all three trees return to their loaded roots, and each is shown when its root
    /// has options. In both cases the form and response type are cleared, so anything already
    /// entered is dropped.
    /// </summary>
    public ICommand RemoveErrorOptionCommand =>
        removeErrorOptionCommand ?? (removeErrorOptionCommand = new Command((param) =>
        {
            try
            {
                var errorOption = param as ErrorOption;
                if (errorOption == null)
                    return;

                // Remove matches the instance passed in. An option that is not in the list leaves
                // the list unchanged.
                SelectedErrorOptions.Remove(errorOption);
                if (SelectedErrorOptions?.Any() ?? false)
                {
                    // Enable parent option
                    SelectedErrorOptions.Last().IsDisabled = false;
                    if (errorOption.IsOtherOption)
                    {
                        OtherPlaceErrorOption = errorOption.PreviousOption;
                        CurrentErrorOption = errorOption.PreviousOption;
                        IsOtherPlaceVisible = true;
                    }
                    else
                    {
                        InsideNetErrorOption = errorOption.PreviousOption;
                        CurrentErrorOption = errorOption.PreviousOption;
                        IsInsideNetVisible = true;
                    }
                }
                else
                {
                    // Back at the top, the roots kept at load replace whatever levels were shown.
                    IsSelectedOptionsVisible = false;
                    CurrentErrorOption = errorOption.PreviousOption;
                    InsideNetErrorOption = _insideNetErrorOptions;
                    OutsideNetErrorOption = _outsideNetErrorOptions;
                    OtherPlaceErrorOption = _otherPlaceErrorOptions;

                    if (InsideNetErrorOption?.Options?.Any() ?? false)
                    {
                        IsInsideNetVisible = true;

                    }
                    if (OutsideNetErrorOption?.Options?.Any() ?? false)
                    {
                        IsOutsideNetVisible = true;

                    }
                    if (OtherPlaceErrorOption?.Options?.Any() ?? false)
                    {
                        IsOtherPlaceVisible = true;
                    }
                }
                ErrorReportFormItem = null;
                CurrentResponseType = null;
                IsOptionsVisible = true;
                SetOptionsPositionValues();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, GetType().ToString());
            }
        }));

    /// <summary>
    /// Leaves the page by popping the navigation stack.
    /// </summary>
    public ICommand CancelCommand =>
        cancelCommand ?? (cancelCommand = new Command(async () =>
        {
            await Shell.Current.Navigation.PopAsync();
        }));

    /// <summary>
    /// Acts on the leaf reached. Three report types send the form, Call dials the Contact
    /// string, and Webpage opens Contact in the system browser. A current option without a report
    /// does nothing.
    /// </summary>
    public ICommand ErrorReportCommand =>
        errorReportCommand ?? (errorReportCommand = new Command(async () =>
        {
            if (CurrentErrorOption.ErrorReport == null)
                return;
            switch (CurrentErrorOption.ErrorReport.Type)
            {
                case Core.Models.Enums.ErrorReportType.Form:
                case Core.Models.Enums.ErrorReportType.FormWithPhoto:
                case Core.Models.Enums.ErrorReportType.FormWithPhotoGps:
                    await SendErrorReportAsync();
                    break;
                case Core.Models.Enums.ErrorReportType.Call:
                    // Dialer failures are caught here, so they show a dialog rather than escaping
                    // the async command.
                    try
                    {
                        PhoneDialer.Open(CurrentErrorOption.ErrorReport.Contact);
                    }
                    catch (Exception ex)
                    {
                        ShowExceptionDialog(ex, true);
                    }
                    break;
                case Core.Models.Enums.ErrorReportType.Webpage:
                    // For this type, Contact is passed straight to Browser.OpenAsync, so it holds
                    // a web address.
                    await Browser.OpenAsync(CurrentErrorOption.ErrorReport.Contact, new BrowserLaunchOptions
                    {
                        TitleMode = BrowserTitleMode.Default,
                        LaunchMode = BrowserLaunchMode.SystemPreferred,
                        PreferredControlColor = Colors.White,
                        PreferredToolbarColor = Microsoft.Maui.Graphics.Color.FromArgb("#3C1053")
                    });
                        break;
            }
        }));

    /// <summary>
    /// Takes a photo when the device can capture one and stores its bytes as the form's attachment,
    /// replacing any earlier photo. A cancelled capture returns null and changes nothing.
    /// </summary>
    public ICommand CameraCommand =>
        cameraCommand ?? (cameraCommand = new Command(async () =>
        {
            try
            {
                // A device without capture support does nothing here.
                if (MediaPicker.Default.IsCaptureSupported)
                {
                    FileResult photo = await MediaPicker.Default.CapturePhotoAsync(null);
                    if (photo != null)
                    {
                        using MemoryStream memory = new MemoryStream();
                        using Stream stream = await photo.OpenReadAsync();
                        // The photo is copied into memory, so the bytes outlive the file stream
                        // that is closed right after.
                        await stream.CopyToAsync(memory);
                        stream.Close();
                        ErrorReportFormItem.Attachment = memory.ToArray();
                        ErrorReportFormItem.HasPhoto = true;
                    }
                }
            }
            catch (Microsoft.Maui.ApplicationModel.PermissionException)
            {
                // A denied permission shows a popup, and accepting it opens the app settings.
                var popup = new Controls.CustomPopups.StandardPopup("Tillåt kamera i inställningar.", Strings.Permission_Denied_Camera_Message, "Gå till inställningar", "Avbryt", "", false);
                var accepted = await Application.Current.MainPage?.ShowPopupAsync(popup);
                // The popup result is an object that is null when the popup is dismissed, so it is
                // checked before the cast to bool.
                if (accepted != null && (bool)accepted)
                {
                    DependencyResolver.Resolve<ISettingsService>().OpenSettings();
                }
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true);
            }
        }));

    /// <summary>
    /// Same as CameraCommand, but picks an existing photo. A cancelled pick gives null and leaves
    /// the form unchanged, and permission errors here reach the general exception dialog.
    /// </summary>
    public ICommand PickPhotoCommand =>
        pickPhotoCommand ?? (pickPhotoCommand = new Command(async () =>
        {
            try
            {
                var result = await MediaPicker.PickPhotoAsync(new MediaPickerOptions
                {
                    Title = "Välj ett foto",

                });
                if (result != null)
                {
                    using MemoryStream memory = new MemoryStream();
                    using var stream = await result.OpenReadAsync();
                    ImageSource.FromStream(() => stream);
                    // The bytes are copied to memory and stored on the form, replacing any earlier
                    // attachment.
                    await stream.CopyToAsync(memory);
                    stream.Close();
                    ErrorReportFormItem.Attachment = memory.ToArray();
                    ErrorReportFormItem.HasPhoto = true;
                }
            }
            catch (Exception ex)
            {
                ShowExceptionDialog(ex, true);
            }
        }));
    /// <summary>
    /// Opens the map picker page and passes it a callback under the key "callback". The picker
    /// calls it with the chosen Location, which is written into whatever form is current at that
    /// moment. A null location leaves the form unchanged.
    /// </summary>
    public ICommand PositionCommand =>
       positionCommand ?? (positionCommand = new Command(async (param) =>
       {
           if (isNavigating)
               return;
           isNavigating = true;
           try
           {
               Action<Location> callback = (Location location) =>
               {
                   if (location != null)
                   {
                       ErrorReportFormItem.Latitude = location.Latitude;
                       ErrorReportFormItem.Longitude = location.Longitude;
                       ErrorReportFormItem.HasPosition = true;
                   }
               };
               var navParam = new Dictionary<string, object>{{ "callback", callback }};
               await Shell.Current.GoToAsync(nameof(MapPositionPickerPage), navParam);
           }
           catch (Exception ex) { ex.Print(); }
           finally
           {
               // Cleared once GoToAsync completes, which is when the page has been pushed, not
               // when the picker closes.
               isNavigating = false;
           }
       }));

    /// <summary>
    /// Marks the phone entry valid again on every edit, so the result of a failed Validate from the
    /// last send no longer stands.
    /// </summary>
    public ICommand PhoneTextChangedCommand =>
       phoneTextChangedCommand ?? (phoneTextChangedCommand = new Command(() =>
       {
           if (ErrorReportFormItem?.Phone != null)
           {
               ErrorReportFormItem.Phone.IsValid = true;
               ShowWarning = false;
           }
       }));

    public ICommand EmailChangedCommand =>
       emailChangedCommand ?? (emailChangedCommand = new Command(() =>
       {
           if (ErrorReportFormItem?.Email != null)
           {
           }
       }));

    /// <summary>
    /// Builds the request from the form and the breadcrumbs and sends it. IsBusy stops a second
    /// send while one is running. The phone is validated first, and a failure sets ShowWarning and
    /// sends nothing.
    /// </summary>
    private async Task SendErrorReportAsync()
    {
        if (IsBusy)
        {
            return;
        }
        if (!ErrorReportFormItem.Phone.Validate())
        {
            ShowWarning = true;
            return;
        }
        IsBusy = true;
        try
        {
            // Errorflow lists breadcrumb titles in selection order; for example, choosing Water
            // then Leak gives [Water, Leak]. GroupId comes from the first breadcrumb flagged
            // IsSubscriptionItem and is null when there is none.
            var reportItem = new Core.Models.AppItems.SendErrorReportItem
            {
                Attachment = ErrorReportFormItem.Attachment,
                Description = ErrorReportFormItem.Description,
                Phone = ErrorReportFormItem.Phone.Value,
                Email = ErrorReportFormItem.Email,
                Contact = CurrentErrorOption.ErrorReport.Contact,
                Errorflow = SelectedErrorOptions.Select(x => x.Title).ToArray(),
                GroupId = SelectedErrorOptions.FirstOrDefault(x => x.IsSubscriptionItem)?.GroupId,
                Latitude = ErrorReportFormItem.Latitude,
                Longitude = ErrorReportFormItem.Longitude
            };
            var response = await ExecuteRequestWithTryCatch(() => _sendErrorReportService.SendErrorReportAsync(reportItem), true, false);
            // Both outcomes show the service's message. Only success leaves the page, and the
            // analytics event records the result as success or failed.
            if (response.IsSuccess)
            {
                ShowAlert(response.StatusMessage, response.StatusHeaderMessage, "OK");
                await Shell.Current.Navigation.PopAsync();
                FirebaseAnalyticsService.LogEvent("send_error_report",
                   "result",
                   "success");
            }
            else
            {
                ShowAlert(response.StatusMessage, response.StatusHeaderMessage, "OK");
                FirebaseAnalyticsService.LogEvent("send_error_report",
                  "result",
                  "failed");
            }
        }
        catch (Exception ex)
        {
            ShowExceptionDialog(ex, true);
        }
        finally
        {
            // Cleared in finally, so a thrown exception does not block later sends.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Loads the grid root, wraps it in an ErrorOption and stores it twice: as the kept root and as
    /// the shown level. A null reply leaves both unchanged, so SetVisibility then hides the tree.
    /// </summary>
    private async Task LoadErrorOptions()
    {
        try
        {
            var errorOptions = await _errorReportService.GetErrorOptionsLannoZaNetAsync();
            if (errorOptions != null)
            {
                _insideNetErrorOptions = new ErrorOption(errorOptions);
                InsideNetErrorOption = _insideNetErrorOptions;
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, GetType().ToString());
        }
    }

    /// <summary>
    /// Same pattern as LoadErrorOptions, for the other-places root.
    /// </summary>
    private async Task LoadErrorOptionsOtherPlaces()
    {
        try
        {
            var errorOptions = await _errorReportService.GetErrorOptionsOtherPlaceNetAsync();
            if (errorOptions != null)
            {
                _otherPlaceErrorOptions = new ErrorOption(errorOptions);
                OtherPlaceErrorOption = _otherPlaceErrorOptions;
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, GetType().ToString());
        }
    }

    /// <summary>
    /// Same pattern again, for the outside-the-grid root.
    /// </summary>
    private async Task LoadErrorOptionsOutsideNet()
    {
        try
        {
            var errorOptions = await _errorReportService.GetErrorOptionsOutsideLannoZaNetAsync();
            if (errorOptions != null)
            {
                _outsideNetErrorOptions = new ErrorOption(errorOptions);
                OutsideNetErrorOption = _outsideNetErrorOptions;
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, GetType().ToString());
        }
    }



    public bool ShowWarning
    {
        get { return _showWarning; }
        // Like the setters below, it raises PropertyChanged only when the value actually changes.
        set { if (_showWarning == value) return; _showWarning = value; OnPropertyChanged(); }
    }

    public bool IsSelectedOptionsVisible
    {
        get { return _isSelectedOptionsVisible; }
        set
        {
            if (_isSelectedOptionsVisible == value)
                return;
            _isSelectedOptionsVisible = value;
            OnPropertyChanged();
        }
    }

    public bool IsInsideNetVisible
    {
        get { return _isInsideNetVisible; }
        set
        {
            if (_isInsideNetVisible == value)
                return;
            _isInsideNetVisible = value;
            OnPropertyChanged();
        }
    }

    public bool IsOtherPlaceVisible
    {
        get { return _isOtherPlaceVisible; }
        set
        {
            if (_isOtherPlaceVisible == value)
                return;
            _isOtherPlaceVisible = value;
            OnPropertyChanged();
        }
    }

    public bool IsOutsideNetVisible
    {
        get { return _isOutsideNetVisible; }
        set
        {
            if (_isOutsideNetVisible == value)
                return;
            _isOutsideNetVisible = value;
            OnPropertyChanged();
        }
    }

    public bool IsOptionsVisible
    {
        get { return _isOptionsVisible; }
        set
        {
            if (_isOptionsVisible == value)
                return;
            _isOptionsVisible = value;
            OnPropertyChanged();
        }
    }

    public Core.Models.Enums.ErrorReportType? CurrentResponseType
    {
        get { return _currentResponseType; }
        set
        {
            if (Equals(_currentResponseType, value))
                return;
            _currentResponseType = value;
            OnPropertyChanged();
        }
    }

    public ErrorReportFormItem ErrorReportFormItem
    {
        get { return _errorReportFormItem; }
        set
        {
            if (Equals(_errorReportFormItem, value))
                return;
            _errorReportFormItem = value;
            // Also announces the two form commands as changed, so their bindings read them again.
            // The cached command instances stay the same.
            OnPropertyChanged(nameof(PhoneTextChangedCommand));
            OnPropertyChanged(nameof(EmailChangedCommand));
            OnPropertyChanged();
        }
    }

    public ErrorOption InsideNetErrorOption
    {
        get { return _insideNetErrorOption; }
        set
        {
            if (Equals(_insideNetErrorOption, value))
                return;
            _insideNetErrorOption = value;
            // Announces the three selection commands as changed too. They are built once and
            // cached, so bindings get the same instances back.
            OnPropertyChanged(nameof(SelectInsideNetErrorOptionCommand));
            OnPropertyChanged(nameof(SelectOtherPlaceErrorOptionCommand));
            OnPropertyChanged(nameof(RemoveErrorOptionCommand));
            OnPropertyChanged();
        }
    }

    public ErrorOption CurrentErrorOption
    {
        get { return _currentErrorOption; }
        set
        {
            if (Equals(_currentErrorOption, value))
                return;
            _currentErrorOption = value;
            OnPropertyChanged();
        }
    }

    public ErrorOption OtherPlaceErrorOption
    {
        get { return _otherPlaceErrorOption; }
        set
        {
            if (Equals(_otherPlaceErrorOption, value))
                return;
            _otherPlaceErrorOption = value;
            OnPropertyChanged(nameof(SelectInsideNetErrorOptionCommand));
            OnPropertyChanged(nameof(SelectOtherPlaceErrorOptionCommand));
            OnPropertyChanged(nameof(RemoveErrorOptionCommand));
            OnPropertyChanged();
        }
    }

    public ErrorOption OutsideNetErrorOption
    {
        get { return _outsideNetErrorOption; }
        set
        {
            if (Equals(_outsideNetErrorOption, value))
                return;
            _outsideNetErrorOption = value;
            OnPropertyChanged(nameof(SelectInsideNetErrorOptionCommand));
            OnPropertyChanged(nameof(SelectOtherPlaceErrorOptionCommand));
            OnPropertyChanged(nameof(RemoveErrorOptionCommand));
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The breadcrumb trail, oldest choice first. The commands change it in place, and only its
    /// newest entry is left enabled.
    /// </summary>
    public ObservableCollection<ErrorOption> SelectedErrorOptions
    {
        get { return _selectedErrorOptions; }
        private set
        {
            if (Equals(_selectedErrorOptions, value))
                return;
            _selectedErrorOptions = value;
            OnPropertyChanged(nameof(SelectInsideNetErrorOptionCommand));
            OnPropertyChanged(nameof(SelectOtherPlaceErrorOptionCommand));
            OnPropertyChanged(nameof(RemoveErrorOptionCommand));
            OnPropertyChanged(nameof(SelectedErrorOptions));
        }
    }

    /// <summary>
    /// True while LoadAllDataAsync runs, and it is the guard that stops overlapping loads.
    /// </summary>
    public bool IsLoading
    {
        get { return _isLoading; }
        set
        {
            if (_isLoading == value)
                return;
            _isLoading = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Created with the view model, so the selection commands can add to it before anything has
    /// loaded.
    /// </summary>
    private ObservableCollection<ErrorOption> _selectedErrorOptions = new ObservableCollection<ErrorOption>();
}
