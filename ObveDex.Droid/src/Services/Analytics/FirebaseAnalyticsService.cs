/*
 * Sends Firebase Analytics events. All string-based LogEvent overloads go through the dictionary
 * overload, which copies the parameters into a Bundle or sends none. The page overload maps known
 * Forms page types to a fixed screen name and class and logs them as a screen_view event. Pages it
 * does not recognise are not logged.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Analytics;
using ObveDex.Analytics;
using Xamarin.Forms;

namespace ObveDex.Droid.Services.Analytics
{
    public class FirebaseAnalyticsService : IFirebaseAnalyticsService
    {
        public void LogEvent(string eventId)
        {
            // A null dictionary makes the event go out with no parameters.
            this.LogEvent(eventId, (IDictionary<string, string>)null);
        }

        public void LogEvent(string eventId, string paramName, string value)
        {
            // Wraps the single name and value in a one-entry dictionary so it follows the same
            // Bundle path as events with several parameters.
            this.LogEvent(eventId, (IDictionary<string, string>)new Dictionary<string, string>()
            {
                {
                    paramName,
                    value
                }
            });
        }

        public void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            // The analytics instance is fetched from the application context on every call instead
            // of being kept in a field.
            var instance = FirebaseAnalytics.GetInstance((Context)Android.App.Application.Context);

            if (parameters == null)
            {
                instance.LogEvent(eventId, (Bundle)null);
            }
            else
            {
                var bundle = new Bundle();

                // Every value is put in as a string, so numeric parameters reach Firebase as text.
                foreach (KeyValuePair<string, string> parameter in (IEnumerable<KeyValuePair<string, string>>)parameters)
                    bundle.PutString(parameter.Key, parameter.Value);

                instance.LogEvent(eventId, bundle);
            }
        }

        public void SetUserId(string userId)
        {
        }

        public void SetCurrentScreen(string screenName, string screenClass)
        {
        }

        /// <summary>
        /// The type checks run top to bottom and the first match wins, so a subclass of a listed
        /// page is logged under that page's names.
        /// </summary>
        public void LogEvent(Page page)
        {
            try
            {
                var pageName = "";
                var screenClass = "";

                // Example: a LoginPage produces screen_view with screen_name "Login_vy" and
                // screen_class "LoginViewModel".
                if (page is MapPage) 
                {
                    pageName = "Karta_vy";
                    screenClass = "MapViewModel";
                }
                else if (page is LoginPage)
                {
                    pageName = "Login_vy";
                    screenClass = "LoginViewModel"; 
                }
                else if (page is AgreementsPage)
                {
                    pageName = "Faktura_avtal_vy";
                    screenClass = "AgreementsViewModel";
                }
                else if (page is AgreementProposalsPage)
                {
                    pageName = "Avtal_erbjudanden_vy";
                    screenClass = "AgreementProposalsViewModel";
                }
                else if (page is AgreementSubscribePage)
                {
                    pageName = "Teckna_avtal_vy";
                    screenClass = "AgreementsSubscribeViewModel";
                }
                else if (page is CustomerSupportPage)
                {
                    pageName = "Kundtjänst_vy";
                    screenClass = "CustomerSupportViewModel";
                }
                else if (page is ErrorReportPage)
                {
                    pageName = "Felanmälan_vy";
                    screenClass = "ErrorReportViewModel";
                }
                else if (page is OperatingInformationPage)
                {
                    pageName = "Driftinfo_vy";
                    screenClass = "OperatingInformationViewModel";
                }
                else if (page is ServicesPage)
                {
                    pageName = "Tjänster_vy";
                    screenClass = "ServicesViewModel";
                }
                else if (page is SettingsPage)
                {
                    pageName = "Inställningar_vy";
                    screenClass = "SettingsViewModel";
                }

                // An unmatched page leaves both strings empty and returns here, so nothing is
                // logged.
                if (string.IsNullOrEmpty(pageName) || string.IsNullOrEmpty(screenClass))
                    return;

                // Screen view spec (https://support.google.com/analytics/answer/2731218?authuser=2)
                // Google Analytics uses the standard event name screen_view. https://support.google.com/analytics/answer/6317518
                // For event parameters see https://support.google.com/analytics/answer/6326253?authuser=2 
                this.LogEvent("screen_view", new Dictionary<string, string>()
                {
                    { "screen_name", pageName },
                    { "screen_class", screenClass }
                });
            }
            catch (System.Exception e)
            {
                
            }
        }
    }
}
