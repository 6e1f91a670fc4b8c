/*
 * Gathers, as compile-time constants, the web service addresses the app calls and the public web
 * pages it links to. WebServiceBaseAddress is the only service root. The route constants are
 * relative paths beginning with a slash, and because the root ends without one, joining root and
 * route gives exactly one separator. MapXml and the https links further down are complete
 * addresses on their own and have nothing to join.
 */
namespace ObveDex.Core
{
    public class ServiceConfig
    {
        /// <summary>
        /// There is no trailing slash here, so appending /Login gives the root followed by /Login.
        /// Adding a slash here would double the separator.
        /// </summary>
        public const string WebServiceBaseAddress = "https://appservices1.lannoza.example/YOUR-SERVICE-PATH-KEY";

        /// <summary>
        /// This is an absolute address on its own host, not a route under the service root.
        /// </summary>
        public const string MapXml = "https://driftinfo.lannoza.example/outages/XMLimport/geoms.xml";

        /// <summary>
        /// Routes differ from one another in letter case, for example /Login against
        /// /login/generateqrcode. Keep each exactly as written, since the string is the path and
        /// nothing here normalises it.
        /// </summary>
        public const string Login = "/Login";
        public const string LogOut = "/Login/logout";
        /// <summary>
        /// The v2, v3 and fa6 endings are part of the route itself, so changing one points the call
        /// at a different server endpoint.
        /// </summary>
        public const string AutoStartAuthBankId = "/Login/autostartauthbankidv3";
        public const string CompleteAuthBankId = "/Login/completeauthbankidv3";
        public const string CheckAuthBankId = "/Login/checkauthbankidv3";
        public const string GenerateQrCode = "/login/generateqrcode";
        public const string BankIdLogin = "/Login/loginbankid";
        public const string CancelBankId = "/Login/cancelbankid";

        /// <summary>
        /// The signing routes mirror the login ones (autostart, check, complete and QR code), but
        /// they live under /sign instead of /Login.
        /// </summary>
        public const string AutoStartSignWithBankId = "/sign/autostartsignwithbankidv3";
        public const string CompleteSignWithBankId = "/sign/completesignwithbankidv3";
        public const string CheckBankIdSign = "/sign/checkbankidsignv3";
        public const string GenerateSignQrCode = "/sign/generatesignqrcode";

        public const string RefreshDst = "/Login/refreshdst";
        public const string Invoices = "/Invoice/all";
        public const string InvoicesByAddress = "/Invoice/byaddress";
        public const string InvoicePdf = "/invoice/pdf";
        public const string Agreements = "/Agreement/allv2";
        //Operating info
        public const string OperatingInfo = "/operatinginfo";
        public const string OperatingInfoSetting = "/setting/operatinginfo";

        public const string FailureAll = "/Failure/all";

        public const string ErrorKnown = "/failure/known";
        public const string ErrorMyPlace = "/Failure/errormyplacefa6";
        public const string ErrorOtherPlace = "/Failure/errorotherplacefa6";
        public const string SendErrorReport = "/Failure/sendmail";

        //Push notifications
        public const string Topics = "/notification/topics";
        public const string SendDeviceInfo = "/notification/senddeviceinfo";
        public const string GetDeviceInfos = "/notification/getdeviceinfos";
        public const string DeleteDeviceInfo = "/notification/deletedeviceinfo";

        //Offers
        public const string OfferProduct = "/OfferProduct/allv3";
        public const string SignOffer = "/OfferProduct/signofferv2";
        public const string SignAddOnOffer = "/OfferProduct/signaddonoffer";

        //EL Consumption
        public const string ConsumptionEl = "/ConsumptionEl";

        //El Production
        public const string Production = "/Production";

        //Solar cell consumption
        public const string ConsumptionFv = "/ConsumptionFv";

        public const string CompareHourVariable = "/consumptionel/comparehourvariable";

        /// <summary>
        /// These suffixes have no resource prefix, so on their own they name no endpoint. Placed
        /// after a prefix such as ConsumptionEl they would give /ConsumptionEl/hours.
        /// </summary>
        public const string Hours = "/hours";
        public const string Days = "/days";
        public const string Months = "/months";
        public const string Years = "/years";

        //Monitor values
        public const string MonitorSetValues = "/monitor/set";
        public const string MonitorGetValues = "/monitor/get";
        public const string MonitorGetAllValues = "/monitor/getall";
        public const string MonitorRemoveValues = "/monitor/remove";
        public const string MonitorGetAllTrigged = "/monitor/getalltrigged";

        //Spot prices
        public const string NordPoolSpotPrices = "/spotprices/nordpool";
        public const string NordPoolSpotPriceHours = "/spotprices/hours";
        public const string NordPoolSpotPriceDays = "/spotprices/days";
        public const string NordPoolSpotPriceMonths = "/spotprices/months";

        public const string CurrentWeatherYrNo = "/weather/currentweatheryrno";
        public const string Geometry = "/weather/geometry";

        //Smart insights
        public const string SIHomeProfile = "/smartinsights/homeprofile";
        public const string SIUpdateHomeProfile = "/smartinsights/updatehomeprofile";
        public const string SICompletionHomeProfile = "/smartinsights/completionhomeprofile";
        public const string SIEnergyUsageCategories = "/smartinsights/energyusagecategories";
        public const string SICompForecastSimilarHomes = "/smartinsights/compforecastsimilarhomes";
        public const string SIServiceConnectStatus = "/smartinsights/serviceconnectstatus";
        public const string SISetServiceConsentvice = "/smartinsights/setserviceconsentvice";
        public const string SIEnergyAdvisor = "/smartinsights/energyadvisor";
        public const string SIUpdateEnergyAdvice = "/smartinsights/updateenergyadvice";

        //Smart Control
        public const string SCJwt = "/SmartControl/ejwt";
        public const string SCDevices = "/smartcontrol/devicesv3";
        public const string SCSetDeviceSettings = "/smartcontrol/setdevicesettingsv3";
        public const string SCSetDeviceSPO = "/smartcontrol/setdevicespo";
        public const string SCManufacturers = "/smartcontrol/manufacturers";
        public const string SCOnboarding = "/smartcontrol/onboardinglink";
        public const string SCDeviceCostAndSavings = "/smartcontrol/devicecostandsavings";
        public const string SCRemoveDevice = "/smartcontrol/removedevice";
        public const string SCServiceConnectStatus = "/smartcontrol/serviceconnectstatus";
        public const string SCSetServiceConsentvice = "/smartcontrol/setserviceconsentvice";

        //Grouped subscriptions
        public const string GroupedSubscriptions = "/Subscription/all";
        

        //Disturbances
        public const string ServerDisturbances = "/serverdisturbances";

        /// <summary>
        /// From here on the constants are mostly public web pages, not service routes. None of them
        /// is relative to WebServiceBaseAddress.
        /// </summary>
        public const string CustomerServiceUri = "https://www.lannoza.example/kundservice/kontakt/";
        public const string MyPagesUri = "https://minasidor.lannoza.example/login/";
        public const string TermsUri = "https://www.lannoza.example/kundservice/avtalsvillkor-och-blanketter/";
        public const string PrivacyPolicyUri = "https://www.lannoza.example/om-oss/personuppgifter/";
        public const string AccessibilityUri = "https://www.lannoza.example/om-oss/tillganglighetsredogorelse/tillganglighetsredogorelse-app/";
        /// <summary>
        /// This link already carries a query string, so any further parameter must be joined with
        /// &amp; rather than ?.
        /// </summary>
        public const string ForgotPasswordUri = "https://minasidor.lannoza.example/login?forgotPassword=1&appversion=1";
        public const string HourByHourMoreInfo = "https://www.lannoza.example/timpriser";
        public const string ReadMoreAboutSpotprice = "https://www.lannoza.example/privat/elavtal/timpris/";
        public const string SkatteverketMikroprod = "https://www.skatteverket.se/privat/fastigheterochbostad/mikroproduktionavfornybarelprivatbostad.4.12815e4f14a62bc048f41a7.html";
        public const string SCReadMoreUri = "https://www.lannoza.example/privat/elavtal/smart-styrning/";

        /// <summary>
        /// This one also already has a query string, ?simple=true, so extra parameters start with
        /// &amp;.
        /// </summary>
        public const string SCSupportedDevicesUri = "https://www.lannoza.example/smartstyrning/enheter/?simple=true";

        /// <summary>
        /// These are the by-date counterparts of the Hours, Days, Months and Years suffixes, and
        /// they likewise carry no resource prefix.
        /// </summary>
        public const string HoursByDate = "/hoursbydate";
        public const string DaysByDate = "/daysbydate";
        public const string MonthsByDate = "/monthsbydate";
        public const string YearsByDate = "/yearsbydate";
    }
}
