/*
 * Builds the list of home-page widgets the user can switch on or off, and saves each switch
 * through the home page service. On appearing, it loads the IDs of hidden widgets for the current
 * subscription's group and works out smart insights flags from the status passed in navigation. It
 * then creates one view model per widget, including widgets for each smart control device, and
 * splits them into active and inactive lists per category for the page to bind to. It also sets
 * end-of-list and promotion flags on these widgets. Toggling a widget updates the shared ID list,
 * saves it and marks SettingsChanged, so Disappearing asks the service to refresh the home page
 * data. One IsCommandExecuting flag is shared by all four commands, so only one of them runs at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers;
using ObveDex.Core;
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Maui.ViewModels;

/// <summary>
/// Shell navigation copies the named query values into these properties. OnAppearing reads them
/// through InitSmartInsights and CreateWidgets, so they must be supplied by the navigation that
/// opens the page, or the bools stay false, the int stays 0 and the device collection stays null.
/// </summary>
[QueryProperty(nameof(HasElConsumption), "hasElConsumption")]
[QueryProperty(nameof(HasFjarrvarme), "hasFjarrvarme")]
[QueryProperty(nameof(HasElProduction), "hasElProduction")]
[QueryProperty(nameof(HasHourAgreement), "hasHourAgreement")]

// Smart Control Devices
[QueryProperty(nameof(HasSmartControlDevices), "hasSmartControlDevices")]
[QueryProperty(nameof(CurrentSmartControlDevices), "currentSmartControlDevices")]

// Smart insights
[QueryProperty(nameof(HasSmartInsightsData), "hasSmartInsightsData")]
[QueryProperty(nameof(SmartInsightsStatus), "smartInsightsStatus")]
[QueryProperty(nameof(HomeProfileCompletion), "homeProfileCompletion")]

public class EditHomePageViewModel : BaseViewModel
{
    public ObservableRangeCollection<EditWidgetItemViewModel> EditWidgets { get; } = [];

    /// <summary>
    /// Holds every built widget whose IsNotGray is true. The four Active category lists are
    /// filtered from it in FilterWidgets and are only reassigned when it has at least one item.
    /// </summary>
    private List<EditWidgetItemViewModel> activeWidgets;

    public List<EditWidgetItemViewModel> ActiveWidgets
    {
        get => activeWidgets;
        private set => SetProperty(ref activeWidgets, value);
    }

    private List<EditWidgetItemViewModel> activeWidgetsCommon;

    public List<EditWidgetItemViewModel> ActiveWidgetsCommon
    {
        get => activeWidgetsCommon;
        private set => SetProperty(ref activeWidgetsCommon, value);
    }

    private List<EditWidgetItemViewModel> activeWidgetsSmartControl;

    public List<EditWidgetItemViewModel> ActiveWidgetsSmartControl
    {
        get => activeWidgetsSmartControl;
        private set => SetProperty(ref activeWidgetsSmartControl, value);
    }

    private List<EditWidgetItemViewModel> activeWidgetsHelkoll;

    public List<EditWidgetItemViewModel> ActiveWidgetsHelkoll
    {
        get => activeWidgetsHelkoll;
        private set => SetProperty(ref activeWidgetsHelkoll, value);
    }

    private List<EditWidgetItemViewModel> activeWidgetsProduction;

    public List<EditWidgetItemViewModel> ActiveWidgetsProduction
    {
        get => activeWidgetsProduction;
        private set => SetProperty(ref activeWidgetsProduction, value);
    }

    /// <summary>
    /// Holds every built widget whose IsNotGray is false. The Inactive category lists are only
    /// reassigned when it is non-empty, so otherwise they keep whatever an earlier FilterWidgets
    /// run gave them.
    /// </summary>
    private List<EditWidgetItemViewModel> inactiveWidgets;

    public List<EditWidgetItemViewModel> InactiveWidgets
    {
        get => inactiveWidgets;
        private set => SetProperty(ref inactiveWidgets, value);
    }

    private List<EditWidgetItemViewModel> inactiveWidgetsCommon;

    public List<EditWidgetItemViewModel> InactiveWidgetsCommon
    {
        get => inactiveWidgetsCommon;
        private set => SetProperty(ref inactiveWidgetsCommon, value);
    }

    private List<EditWidgetItemViewModel> inactiveWidgetsSmartControl;

    public List<EditWidgetItemViewModel> InactiveWidgetsSmartControl
    {
        get => inactiveWidgetsSmartControl;
        private set => SetProperty(ref inactiveWidgetsSmartControl, value);
    }

    private List<EditWidgetItemViewModel> inactiveWidgetsHelkoll;

    public List<EditWidgetItemViewModel> InactiveWidgetsHelkoll
    {
        get => inactiveWidgetsHelkoll;
        private set => SetProperty(ref inactiveWidgetsHelkoll, value);
    }

    private List<EditWidgetItemViewModel> inactiveWidgetsProduction;

    public List<EditWidgetItemViewModel> InactiveWidgetsProduction
    {
        get => inactiveWidgetsProduction;
        private set => SetProperty(ref inactiveWidgetsProduction, value);
    }

    /// <summary>
    /// Only enumerated by CreateWidgets when HasSmartControlDevices is true, so it may stay null
    /// when that flag is false.
    /// </summary>
    private ObservableRangeCollection<DeviceItemViewModel> currentSmartControlDevices;

    public ObservableRangeCollection<DeviceItemViewModel> CurrentSmartControlDevices
    {
        get => currentSmartControlDevices;
        set => SetProperty(ref currentSmartControlDevices, value);
    }

    private bool hasSmartControlDevices;

    public bool HasSmartControlDevices
    {
        get => hasSmartControlDevices;
        set => SetProperty(ref hasSmartControlDevices, value);
    }

    /// <summary>
    /// InitSmartInsights sets at most one of these four flags to true, chosen by
    /// SmartInsightsStatus. A status outside its four cases leaves all of them false.
    /// </summary>
    private bool approvedSmartInsightsWithData;

    public bool ApprovedSmartInsightsWithData
    {
        get => approvedSmartInsightsWithData;
        set => SetProperty(ref approvedSmartInsightsWithData, value);
    }

    private bool approvedSmartInsightsWithoutData;

    public bool ApprovedSmartInsightsWithoutData
    {
        get => approvedSmartInsightsWithoutData;
        set => SetProperty(ref approvedSmartInsightsWithoutData, value);
    }

    private bool smartInsightsNotApproved;

    public bool SmartInsightsNotApproved
    {
        get => smartInsightsNotApproved;
        set => SetProperty(ref smartInsightsNotApproved, value);
    }

    private bool smartInsightsNotAvailable;

    public bool SmartInsightsNotAvailable
    {
        get => smartInsightsNotAvailable;
        set => SetProperty(ref smartInsightsNotAvailable, value);
    }

    private bool hasSmartInsightsData;

    public bool HasSmartInsightsData
    {
        get => hasSmartInsightsData;
        set => SetProperty(ref hasSmartInsightsData, value);
    }

    /// <summary>
    /// True only when the status is Approved, HomeProfileCompletion is above 10 and
    /// HasSmartInsightsData is true.
    /// </summary>
    private bool showActiveSmartInsightsWidgets;

    public bool ShowActiveSmartInsightsWidgets
    {
        get => showActiveSmartInsightsWidgets;
        set => SetProperty(ref showActiveSmartInsightsWidgets, value);
    }

    private SIConnectStatusType smartInsightsStatus;

    public SIConnectStatusType SmartInsightsStatus
    {
        get => smartInsightsStatus;
        set => SetProperty(ref smartInsightsStatus, value);
    }

    /// <summary>
    /// Compared against 10 in InitSmartInsights: 10 or less hides the home profile, and 11 or more
    /// shows it.
    /// </summary>
    private int homeProfileCompletion;

    public int HomeProfileCompletion
    {
        get => homeProfileCompletion;
        set => SetProperty(ref homeProfileCompletion, value);
    }

    private bool hasHourAgreement;

    public bool HasHourAgreement
    {
        get => hasHourAgreement;
        set => SetProperty(ref hasHourAgreement, value);
    }

    /// <summary>
    /// Set by ToggleWidgetCommand after every toggle attempt and read by Disappearing to decide
    /// whether the home page data is refreshed.
    /// </summary>
    public bool SettingsChanged
    {
        get => settingsChanged;
        set => SetProperty(ref settingsChanged, value);
    }

    private readonly IHomePageService _homePageService;
    private readonly ISmartInsightsService _smartInsightsService;
    /// <summary>
    /// Command fields are filled lazily by ??= in the command properties, so each property returns
    /// the same instance on every read.
    /// </summary>
    private ICommand toggleWidgetCommand;
    private ICommand renewAgreementCommand;
    private ICommand openSmartInsightsCommand;
    private ICommand openSmartControlInfoCommand;
    /// <summary>
    /// IDs of widgets the user has switched off. A widget's IsToggled is true exactly when its Id
    /// is absent from this list.
    /// </summary>
    private List<string> widgetSettings;

    /// <summary>
    /// Shared busy guard for all four commands. While one command awaits, taps on any other command
    /// return at once.
    /// </summary>
    private bool isCommandExecuting = false;

    public bool IsCommandExecuting
    {
        get => isCommandExecuting;
        private set => SetProperty(ref isCommandExecuting, value);
    }

    public EditHomePageViewModel(IHomePageService homePageService, ISmartInsightsService smartInsightsService)
    {
        _homePageService = homePageService;
        _smartInsightsService = smartInsightsService;
    }

    // When viewmodel appears
    public override async void OnAppearing()
    {
        // The order matters: WidgetSettings must be loaded before CreateWidgets calls Contains on
        // it, and InitSmartInsights must run first because the Helkoll widgets read
        // ApprovedSmartInsightsWithData and ShowHomeProfile. Any failure is printed and logged,
        // and the finally block always clears IsBusy.
        try
        {
            IsBusy = true;
            base.OnAppearing();
            // Replaces the whole ID list with the one stored for the current subscription's
            // GroupId. Later toggles then change this same list in place.
            WidgetSettings = await _homePageService.GetWidgetSettings(SubscriptionService.CurrentSubscription.GroupId);
            InitSmartInsights();
            CreateWidgets();
        }
        catch (Exception ex)
        {
            ex.Print();
            Logger.LogException(ex, GetType().ToString());
        }
        finally
        {
            IsBusy = false;
        }
    }

    // when viewmodel disappears
    public override void Disappearing()
    {
        try
        {
            base.Disappearing();

            // The refresh is requested only if a toggle happened while the page was shown. Just
            // opening and closing the page triggers no update.
            if (SettingsChanged)
            {
                _homePageService.UpdateHomePageData();
            }
        }
        catch (Exception ex)
        {
            ex.Print();
            Logger.LogException(ex, GetType().ToString());
        }
    }

    private void InitSmartInsights()
    {
        try
        {
            // All four flags are cleared first, so a status from an earlier appearance cannot
            // leave a second flag set.
            ApprovedSmartInsightsWithData = false;
            ApprovedSmartInsightsWithoutData = false;
            SmartInsightsNotApproved = false;
            SmartInsightsNotAvailable = false;

            // Maps the status to a flag, for example ApprovedNoData sets only
            // ApprovedSmartInsightsWithoutData.
            switch (SmartInsightsStatus)
            {
                case SIConnectStatusType.Approved:
                    ApprovedSmartInsightsWithData = true;
                    break;
                case SIConnectStatusType.ApprovedNoData:
                    ApprovedSmartInsightsWithoutData = true;
                    break;
                case SIConnectStatusType.NotApproved:
                    SmartInsightsNotApproved = true;
                    break;
                case SIConnectStatusType.NoService:
                    SmartInsightsNotAvailable = true;
                    break;
            }

            // Any status other than Approved hides the home profile and returns early.
            // ShowActiveSmartInsightsWidgets is then not recomputed and keeps its previous value.
            if (!ApprovedSmartInsightsWithData)
            {
                ShowHomeProfile = false;
                return;
            }

            // Example: with status Approved, HomeProfileCompletion 10 gives ShowHomeProfile false.
            // A value of 40 gives true, and with HasSmartInsightsData true this also makes
            // ShowActiveSmartInsightsWidgets true.
            if (HomeProfileCompletion <= 10)
            {
                ShowHomeProfile = false;
            }
            else
            {
                ShowHomeProfile = true;
            }

            // Uppdatera status för smart Insights widgets
            ShowActiveSmartInsightsWidgets = HasSmartInsightsData && ShowHomeProfile;
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, GetType()?.Name);
        }
    }

    /// <summary>
    /// Creates the full widget list in a fixed order: the four Common widgets, the production
    /// widget, the three Helkoll widgets, then the smart control widgets. FilterWidgets later
    /// relies on this order when it picks the last item of a category.
    /// </summary>
    private void CreateWidgets()
    {
        // Skapa alla widgets
        List<EditWidgetItemViewModel> editWidgetsList =
        [
            new EditWidgetItemViewModel()
            {
                // The Id is the key stored in WidgetSettings and must match what
                // ToggleWidgetCommand adds or removes. IsToggled is true unless the Id is listed
                // there.
                Id = "spotpricewidget",
                IsToggled = !WidgetSettings.Contains("spotpricewidget"),
                Value = "244",
                Unit = "öre",
                Icon = Application.Current.Resources["CoinsIcon"].ToString(),
                TextTitle = "Timpris",
                TextDescription = "Priset för nuvarande timme.",
                ShowValue = true,
                IsNotGray = true,
                WidgetCategory = WidgetCategory.Common
            },
            new EditWidgetItemViewModel()
            {
                Id = "invoiceswidget",
                IsToggled = !WidgetSettings.Contains("invoiceswidget"),
                Value = "347",
                Unit = "kr",
                Icon = Application.Current.Resources["InvoicesIcon"].ToString(),
                TextTitle = "Fakturor",
                TextDescription = "Obetald faktura.",
                ShowValue = true,
                IsNotGray = true,
                WidgetCategory = WidgetCategory.Common
            },
            new EditWidgetItemViewModel()
            {
                Id = "consumptionwidget",
                IsToggled = !WidgetSettings.Contains("consumptionwidget"),
                Value = "326",
                Unit = "kWh",
                Icon = Application.Current.Resources["BoltDiagonalIcon"].ToString(),
                TextTitle = "Elförbrukning",
                TextDescription = "Förbrukning senaste perioden.  ",
                ShowValue = true,
                IsNotGray = HasElConsumption,
                WidgetCategory = WidgetCategory.Common
            },
            new EditWidgetItemViewModel()
            {
                Id = "fjarrvarmewidget",
                IsToggled = !WidgetSettings.Contains("fjarrvarmewidget"),
                Value = "446",
                Unit = "kWh",
                Icon = Application.Current.Resources["FjarrvarmeIcon"].ToString(),
                TextTitle = "Fjärrvärme",
                TextDescription = "Förbrukning senaste perioden.  ",
                ShowValue = true,
                IsNotGray = HasFjarrvarme,
                WidgetCategory = WidgetCategory.Common
            },
            new EditWidgetItemViewModel()
            {
                Id = "productionwidget",
                IsToggled = !WidgetSettings.Contains("productionwidget"),
                Value = "146",
                Unit = "kWh",
                Icon = Application.Current.Resources["SolarPanelIcon"].ToString(),
                TextTitle = "Produktion",
                TextDescription = "Visar överproduktion nuvarande månad.",
                ShowValue = true,
                IsNotGray = HasElProduction,
                WidgetCategory = WidgetCategory.Production
            },
            // Helkoll
            new EditWidgetItemViewModel()
            {
                Id = "similarhomeswidget",
                IsToggled = !WidgetSettings.Contains("similarhomeswidget"),
                Value = "22",
                Unit = "%",
                Icon = Application.Current.Resources["House-buildingIcon"].ToString(),
                TextTitle = "Liknande hushåll",
                TextDescription = "Elförbrukning jämfört med liknande hushåll.",
                ShowValue = true,
                IsNotGray = ApprovedSmartInsightsWithData & ShowHomeProfile,
                WidgetCategory = WidgetCategory.Helkoll
            },
            new EditWidgetItemViewModel()
            {
                Id = "previousmonthswidget",
                IsToggled = !WidgetSettings.Contains("previousmonthswidget"),
                Value = "10",
                Unit = "%",
                Icon = Application.Current.Resources["CalendarWidgetIcon"].ToString(),
                TextTitle = "Tidigare månad",
                TextDescription = "Elförbrukning jämfört med föregående månad.",
                ShowValue = true,
                IsNotGray = ApprovedSmartInsightsWithData & ShowHomeProfile,
                WidgetCategory = WidgetCategory.Helkoll
            },
            new EditWidgetItemViewModel()
            {
                Id = "forecastwidget",
                IsToggled = !WidgetSettings.Contains("forecastwidget"),
                Value = "2200",
                Unit = "kWh",
                Icon = Application.Current.Resources["CrystalBallIcon"].ToString(),
                TextTitle = "Prognos",
                TextDescription = "Beräknad elförbrukning nuvarande månad.",
                ShowValue = true,
                IsNotGray = ApprovedSmartInsightsWithData & ShowHomeProfile,
                WidgetCategory = WidgetCategory.Helkoll
            },
        ];

        // With devices, one widget is added per car or charger, plus a savings widget for each
        // device of any type when HasHourAgreement is true. All of these have IsNotGray true, so
        // they land in the active smart control list.
        if (HasSmartControlDevices)
        {
            // Adding widgets based on added smart control devices.
            foreach (var item in CurrentSmartControlDevices)
            {
                // The Id is built from the device: for example, a DeviceId of "abc" gives the Id
                // "abcwidget". The value is the measured state of charge in percent.
                if (item.ProductType == ProductType.Car)
                {
                    editWidgetsList.Add(new EditWidgetItemViewModel()
                    {
                        Id = item.DeviceId + "widget",
                        IsToggled = !WidgetSettings.Contains(item.DeviceId + "widget"),
                        Value = item.Measurements.StateOfChargePercentage.ToString(),
                        Unit = "%",
                        Icon = Application.Current.Resources["BatteryIcon"].ToString(),
                        TextTitle = item.Name,
                        TextDescription = "Status på laddningen av din elbil.",
                        ShowValue = true,
                        IsNotGray = true,
                        WidgetCategory = WidgetCategory.SmartControl
                    });
                }
                else if (item.ProductType == ProductType.Charger)
                {
                    // A charger widget shows the device logo from LogoUrl instead of an icon and
                    // has no Value.
                    editWidgetsList.Add(new EditWidgetItemViewModel()
                    {
                        Id = item.DeviceId + "widget",
                        IsToggled = !WidgetSettings.Contains(item.DeviceId + "widget"),
                        Logo = item.LogoUrl,
                        TextTitle = item.Name + " Laddbox",
                        Unit = "  Laddbox",
                        TextDescription = "Status på din laddbox.",
                        ShowValue = true,
                        ShowLogo = true,
                        IsNotGray = true,
                        WidgetCategory = WidgetCategory.SmartControl
                    });
                }

                // Savings widget Ids use the "savingswidget" suffix, so they never clash with the
                // device widget Id of the same device.
                if (HasHourAgreement)
                {
                    editWidgetsList.Add(new EditWidgetItemViewModel()
                    {
                        Id = item.DeviceId + "savingswidget",
                        IsToggled = !WidgetSettings.Contains(item.DeviceId + "savingswidget"),
                        Icon = Application.Current.Resources["PiggyBankIcon"].ToString(),
                        TextTitle = item.Name ?? "",
                        Value = "10",
                        Unit = "%",
                        TextDescription = "Det du har sparat med hjälp av smart styrning.",
                        ShowValue = true,
                        IsNotGray = true,
                        WidgetCategory = WidgetCategory.SmartControl
                    });
                }
            }
        }
        else
        {
            // Adding standard widgets

            editWidgetsList.Add(new EditWidgetItemViewModel()
            {
                IsToggled = true,
                Value = "100",
                Unit = "%",
                Icon = Application.Current.Resources["BatteryIcon"].ToString(),
                TextTitle = "Elbil",
                TextDescription = "Status på laddningen av din bil.",
                ShowValue = true,
                IsNotGray = false,
                WidgetCategory = WidgetCategory.SmartControl
            });
            // These default smart control widgets have no Id and IsNotGray false. They always fall
            // into InactiveWidgetsSmartControl, where the last one, the savings widget, can carry
            // the smart control promotion flag.
            editWidgetsList.Add(new EditWidgetItemViewModel()
            {
                IsToggled = true,
                Value = "",
                Unit = "Laddbox",
                Icon = Application.Current.Resources["ChargingStationIcon"].ToString(),
                TextTitle = "Laddbox",
                TextDescription = "Status på din laddning.",
                ShowValue = true,
                ShowLogo = false,
                IsNotGray = false,
                WidgetCategory = WidgetCategory.SmartControl
            });
            editWidgetsList.Add(new EditWidgetItemViewModel()
            {
                IsToggled = true,
                Value = "10",
                Unit = "%",
                Icon = Application.Current.Resources["PiggyBankIcon"].ToString(),
                TextTitle = "Besparing",
                TextDescription = "Det du har sparat med hjälp av smart styrning.",
                ShowValue = true,
                ShowLogo = false,
                IsNotGray = false,
                WidgetCategory = WidgetCategory.SmartControl
            });
        }

        // Splits the list into the bound active and inactive properties. Nothing from this local
        // list is kept anywhere else.
        FilterWidgets(editWidgetsList);
    }

    /// <summary>
    /// Active and inactive lists are built from the same items, so flags set here change the view
    /// models the page binds to.
    /// </summary>
    private void FilterWidgets(List<EditWidgetItemViewModel> editWidgetsList)
    {
        // Skapa listan av aktiva widgets 
        ActiveWidgets = editWidgetsList.Where(x => x.IsNotGray).ToList();
        // When no widget is active, the Active category lists are not reassigned and keep their
        // earlier values.
        if (ActiveWidgets.Count > 0)
        {
            ActiveWidgetsCommon = ActiveWidgets
                .Where(x => x.WidgetCategory.Equals(WidgetCategory.Common))
                .ToList();
            ActiveWidgetsHelkoll = ActiveWidgets
                .Where(x => x.WidgetCategory.Equals(WidgetCategory.Helkoll))
                .ToList();
            ActiveWidgetsSmartControl = ActiveWidgets
                .Where(x => x.WidgetCategory.Equals(WidgetCategory.SmartControl))
                .ToList();
            ActiveWidgetsProduction = ActiveWidgets
                .Where(x => x.WidgetCategory.Equals(WidgetCategory.Production))
                .ToList();

            // IsLastItem is set per category list for Common, Helkoll and SmartControl. The
            // Production lists are left without it.
            UpdateIsLastItemForList(ActiveWidgetsCommon);
            UpdateIsLastItemForList(ActiveWidgetsHelkoll);
            UpdateIsLastItemForList(ActiveWidgetsSmartControl);

            // Lägg till puff för Avtalsbesparing om kunden ej har timavtal
            var activeWidgetAvtalsbesparing = ActiveWidgetsCommon.Last(x =>
                x.WidgetCategory.Equals(WidgetCategory.Common));
            // The spot price and invoice widgets are always active Common items, so this finds the
            // last active Common widget. Example: with HasFjarrvarme false and HasElConsumption
            // true, it is the consumption widget.
            if (activeWidgetAvtalsbesparing != null)
            {
                // The hour agreement promotion is shown on that widget only when HasHourAgreement
                // is false.
                activeWidgetAvtalsbesparing.ShowPuffHourAgreement = HasHourAgreement == false;
            }
        }

        // Skapa listan av inaktiva widgets
        InactiveWidgets = editWidgetsList.Where(x => !x.IsNotGray).ToList();
        // Same split as above for widgets with IsNotGray false.
        if (InactiveWidgets.Count > 0)
        {
            InactiveWidgetsCommon = InactiveWidgets
                .Where(x => x.WidgetCategory.Equals(WidgetCategory.Common))
                .ToList();
            InactiveWidgetsHelkoll = InactiveWidgets
                .Where(x => x.WidgetCategory.Equals(WidgetCategory.Helkoll))
                .ToList();
            InactiveWidgetsSmartControl = InactiveWidgets
                .Where(x => x.WidgetCategory.Equals(WidgetCategory.SmartControl))
                .ToList();
            InactiveWidgetsProduction = InactiveWidgets
                .Where(x => x.WidgetCategory.Equals(WidgetCategory.Production))
                .ToList();

            UpdateIsLastItemForList(InactiveWidgetsCommon);
            UpdateIsLastItemForList(InactiveWidgetsHelkoll);
            UpdateIsLastItemForList(InactiveWidgetsSmartControl);

            // Menyerbjudande Helkoll!
            var latestInactiveItemHelkoll = InactiveWidgetsHelkoll
                .LastOrDefault(x => x.WidgetCategory.Equals(WidgetCategory.Helkoll));
            // All three Helkoll widgets share the same IsNotGray value, so they are active or
            // inactive together. When they are inactive, the last one is the forecast widget. It
            // gets the not-available promotion when status is NoService, and the general smart
            // insights promotion otherwise.
            if (latestInactiveItemHelkoll != null)
            {
                if (SmartInsightsNotAvailable)
                {
                    latestInactiveItemHelkoll.ShowPuffSmartInsightsNotAvailable = true;
                }
                else
                {
                    latestInactiveItemHelkoll.ShowPuffSmartInsights = true;
                }
            }
            else
            {
                if (SmartInsightsNotApproved)
                {
                    latestInactiveItemHelkoll.ShowPuffSmartInsights = true;
                }
                else if (!ApprovedSmartInsightsWithData)
                {
                    latestInactiveItemHelkoll.ShowPuffSmartInsights = true;
                }
                else if (ApprovedSmartInsightsWithData && !ShowHomeProfile)
                {
                    latestInactiveItemHelkoll.ShowPuffSmartInsights = true;
                }
            }

            // Menyerbjudande SmartControl!
            var latestInactiveItemSmartControl = InactiveWidgetsSmartControl
                .LastOrDefault(x => x.WidgetCategory.Equals(WidgetCategory.SmartControl));
            // Without devices, this is the default savings widget, and its flag becomes true. With
            // devices, every smart control widget is active, so no inactive item is found here.
            if (latestInactiveItemSmartControl != null)
            {
                latestInactiveItemSmartControl.ShowPuffSmartControl = false == HasSmartControlDevices;
            }

            var latestInactiveItemProduction = InactiveWidgetsProduction
                .FirstOrDefault(x => x.WidgetCategory.Equals(WidgetCategory.Production));
            // The production widget is inactive exactly when HasElProduction is false, so in this
            // branch its promotion flag is set to true.
            if (latestInactiveItemProduction != null)
            {
                latestInactiveItemProduction.ShowPuffElProduction = false == HasElProduction;
            }
        }
    }

    /// <summary>
    /// Marks only the final element. Example: for three items, indexes 0 and 1 get false and index
    /// 2 gets true. An empty list is left untouched.
    /// </summary>
    private void UpdateIsLastItemForList(List<EditWidgetItemViewModel> itemList)
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            var item = itemList[i];
            item.IsLastItem = i == itemList.Count - 1;
        }
    }

    /// <summary>
    /// Ignores parameters that are not widget view models and taps that arrive while another
    /// command runs. The finally block clears the guard and marks SettingsChanged even if saving
    /// throws.
    /// </summary>
    public ICommand ToggleWidgetCommand => toggleWidgetCommand ??= new Command(async param =>
    {
        var widget = param as EditWidgetItemViewModel;
        if (widget == null) return;
        
        if (IsCommandExecuting) return;
        IsCommandExecuting = true;
        
        try
        {
            // The toggle is flipped before the list is changed, so the branch below reads the new
            // state.
            widget.IsToggled = !widget.IsToggled;

            String facilityId = SubscriptionService.CurrentSubscription.GroupId;
            // Switched on means the Id leaves the hidden list, and switched off means it is added.
            // The whole list is then saved for the current GroupId after either change.
            if (widget.IsToggled)
            {
                WidgetSettings.Remove(widget.Id);
                await _homePageService.SetWidgetSettings(WidgetSettings, facilityId);
                FirebaseAnalyticsService.LogEvent(
                    "homepage",
                    "method",
                    "widget_hide");
            }
            else
            {
                WidgetSettings.Add(widget.Id);
                await _homePageService.SetWidgetSettings(WidgetSettings, facilityId);
                FirebaseAnalyticsService.LogEvent(
                    "homepage",
                    "method",
                    "widget_add");
            }
        }
        finally
        {
            SettingsChanged = true;
            IsCommandExecuting = false;
        }
    });


    /// <summary>
    /// Chooses the agreements page by user type. Navigation runs on the main thread, and the shared
    /// guard is always released in finally.
    /// </summary>
    public ICommand RenewAgreementCommand => renewAgreementCommand ??= new Command(async () =>
    {
        if (IsCommandExecuting) return;
        IsCommandExecuting = true;
        
        try
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // External users go to the absolute AgreementsPage route. Other users reach the
                // internal agreements page under SettingsPage.
                bool isExternalUser = await IsExternalUser();
                if (isExternalUser)
                {
                    await Shell.Current.GoToAsync("//AgreementsPage");
                }
                else
                {
                    // On iOS the settings root is opened first and the internal page is pushed as
                    // a separate step. Other platforms use a single combined route.
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        await Shell.Current.GoToAsync("//SettingsPage");
                        await Shell.Current.GoToAsync("AgreementsPageInternal");
                    }
                    else
                    {
                        await Shell.Current.GoToAsync("//SettingsPage/AgreementsPageInternal");
                    }
                }
            });
        }
        finally
        {
            IsCommandExecuting = false;
        }
    });

    /// <summary>
    /// Opens the external or internal consumption page, depending on IsExternalUser, under the same
    /// shared guard.
    /// </summary>
    public ICommand OpenSmartInsightsCommand => openSmartInsightsCommand ??= new Command(async () =>
    {
        if (IsCommandExecuting) return;
        IsCommandExecuting = true;
        
        try
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                bool isExternalUser = await IsExternalUser();
                if (isExternalUser)
                {
                    await Shell.Current.GoToAsync("//ConsumptionPageExternal");
                }
                else
                {
                    await Shell.Current.GoToAsync("//ConsumptionPage");
                }
            });
        }
        finally
        {
            IsCommandExecuting = false;
        }
    });

    /// <summary>
    /// Uses a relative route, so SmartControlInfoPage is pushed onto the current navigation stack.
    /// </summary>
    public ICommand OpenSmartControlInfoCommand => openSmartControlInfoCommand ??= new Command(async () =>
    {
        if (IsCommandExecuting) return;
        IsCommandExecuting = true;
        
        try
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Shell.Current.GoToAsync("SmartControlInfoPage");
            });
        }
        finally
        {
            IsCommandExecuting = false;
        }
    });

    private bool settingsChanged = false;
    private bool showHomeProfile = false;

    public bool ShowHomeProfile
    {
        get => showHomeProfile;
        set => SetProperty(ref showHomeProfile, value);
    }

    /// <summary>
    /// A user counts as external when none of their subscriptions has IsLocalNetArea set. For
    /// example, two subscriptions both with false give true, and if either one is true the result
    /// is false.
    /// </summary>
    private async Task<bool> IsExternalUser()
    {
        var subscriptions = await SubscriptionService.GetSubscriptionsAsync();
        //Sjekker om lokalnett er aktiv
        bool isLocalnetAreaActive = subscriptions.Any(x => x.IsLocalNetArea);
        return isLocalnetAreaActive == false;
    }

    private bool hasElConsumption;

    public bool HasElConsumption
    {
        get => hasElConsumption;
        set => SetProperty(ref hasElConsumption, value);
    }

    private bool hasFjarrvarme;

    public bool HasFjarrvarme
    {
        get => hasFjarrvarme;
        set => SetProperty(ref hasFjarrvarme, value);
    }

    private bool hasElProduction;

    public bool HasElProduction
    {
        get => hasElProduction;
        set => SetProperty(ref hasElProduction, value);
    }

    private String headLine;

    public string HeadLine
    {
        get => headLine;
        set => SetProperty(ref headLine, value);
    }

    /// <summary>
    /// Only OnAppearing replaces this list. ToggleWidgetCommand changes it in place with Add and
    /// Remove, so those changes raise no property-changed notification.
    /// </summary>
    public List<string> WidgetSettings
    {
        get => widgetSettings;
        private set => SetProperty(ref widgetSettings, value);
    }
}
