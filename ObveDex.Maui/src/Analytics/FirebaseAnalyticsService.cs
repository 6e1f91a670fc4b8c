#if ANDROID
using Firebase.Analytics;
#else
using Plugin.Firebase.Analytics;
#endif

namespace ObveDex.Maui.Analytics;

public class FirebaseAnalyticsService : IFirebaseAnalyticsService
{
    public void LogEvent(string eventId)
    {
        LogEvent(eventId, null);
    }

    public void LogEvent(string eventId, string paramName, string value)
    {
        LogEvent(eventId, new Dictionary<string, string>()
        {
            { paramName, value }
        });
    }

    public void LogEvent(string eventId, IDictionary<string, string> parameters)
    {
#if ANDROID
        FirebaseAnalytics firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
        if (parameters == null)
        {
            firebaseAnalytics.LogEvent(eventId, null);
        }
        else
        {
            Android.OS.Bundle bundle = new();
            foreach (var (Key, Value) in parameters)
            {
                bundle.PutString(Key, Value);
            }

            firebaseAnalytics.LogEvent(eventId, bundle);
        }
#else
        CrossFirebaseAnalytics.Current.LogEvent(eventId, parameters?.ToDictionary(x => x.Key, x => (object)x.Value));
#endif
    }

    public void LogEvent(Page page)
    {
        try
        {
            string screenName = "";
            string screenClass = "";
            if (page is MapPage)
            {
                screenName = "Karta_vy";
            }
            else if (page is HomePage)
            {
                screenName = "Startsida_vy";
            }
            else if (page is LoginPage)
            {
                screenName = "Login_vy";
            }
            else if (page is InvoicesPage)
            {
                screenName = "Faktura_vy";
            }
            else if (page is AgreementsPage)
            {
                screenName = "Avtal_vy";
            }
            else if (page is AgreementProposalsPage)
            {
                screenName = "Avtal_erbjudanden_vy";
            }
            else if (page is AgreementSubscribePage)
            {
                screenName = "Teckna_avtal_vy";
            }
            else if (page is AgreementMikroprodPage)
            {
                screenName = "Avtal_mikro_erbjudanden_vy";
            }
            else if (page is AgreementMikroSubscribePage)
            {
                screenName = "Teckna_mikro_avtal_vy";
            }
            else if (page is ErrorReportPage)
            {
                screenName = "Felanmälan_vy";
            }
            else if (page is OperatingInformationPage)
            {
                screenName = "Driftinfo_vy";
            }
            else if (page is ConsumptionPage)
            {
                screenName = "Användning_vy";
            }
            else if (page is ServicesPage)
            {
                screenName = "Förbrukning_vy";
            }
            else if (page is SettingsPage)
            {
                screenName = "Konto_vy";
            }
            else if (page is MonitorPage)
            {
                screenName = "Bevakningar_vy";
            }
            else if (page is NotificationsPage)
            {
                screenName = "Notifieringar_vy";
            }
            else if (page is EventPage)
            {
                screenName = "Händelser_vy";
            }
            if (string.IsNullOrEmpty(screenName))
            {
                screenName = page?.GetType()?.Name;
            }
            if (string.IsNullOrEmpty(screenClass))
            {
                screenClass = page?.BindingContext?.GetType()?.Name;
            }
            if (string.IsNullOrEmpty(screenName) || string.IsNullOrEmpty(screenClass))
            {
                return;
            }
            Dictionary<string, string> dictionary = new()
            {
                { "screen_name", screenName },
                { "screen_class", screenClass }
            };
            LogEvent("screen_view", dictionary);
        }
        catch (Exception)
        {
        }
    }
}
