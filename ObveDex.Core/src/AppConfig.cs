/*
 * Holds compile-time string constants for app identity, notification channels and push payload
 * keys. Nothing here runs: consuming code reads the values directly, and because constants are
 * inlined where they are used, a change takes effect only once that code is rebuilt. The two push
 * key sets hold different strings, "messageType" against "type" and "messageId" against "id", so
 * the two sets cannot be swapped for each other.
 */
namespace ObveDex.Core
{
    public class AppConfig
    {
        public const string AppLabel = "Lannoza";
        public const string AppIcon = "@drawable/ic_launcher";
        public const string CurrentEnvironment = "";
        public const string DatabaseName = "ObveDex";

        public const string AndroidBundleName = "com.lannozas";
        public const string EmulateRedirectUrlAndroid = "com.lannozas";
        public const string IOSBundleName = "se.lannoza.lannoza";

        public const string AppCenterIOSKey = "YOUR_APPCENTER_IOS_KEY";
        public const string AppCenterAndroidKey = "YOUR_APPCENTER_ANDROID_KEY";
        
        /// <summary>
        /// These are composite format strings. In both, {0} takes the autostart token, and the iOS
        /// form also takes a return address in {1}.
        /// </summary>
        public const string BankIdAndroid = "https://app.bankid.com/?autostarttoken={0}&redirect=null";
        public const string BankIdIOS = "https://app.bankid.com/?autostarttoken={0}&redirect={1}";
        public const string CallbackRedirectUrlIOS = "se.lannoza.lannoza://";
    }

    public class AppNotificationChannels
    {
        /// <summary>
        /// Each channel pairs an identifier with the Swedish text describing it, so the two
        /// constants of a pair are kept together.
        /// </summary>
        public const string DriftmeddelandenId = "Driftmeddelanden";
        public const string DriftmeddelandeDescription = "Pushnotiser för driftmeddelanden";

        public const string BevakningId = "Bevakning";
        public const string BevakningDescription = "Pushnotiser för bevakning av anläggning";
    }

    public class AppNotificationConstants
    {
        public const string MessageTypeKey = "messageType";
        public const string MessageIdKey = "messageId";
        public const string NotificationTappedKey = "notificationTapped";
    }

    public class Constants
    {
        public const string InvoiceFolder = "Invoices";

        //Push Notifications
        public const string TitleKey = "title";
        public const string SubTitleKey = "subtitle";
        public const string MessageKey = "message";
        public const string MessageTypeKey = "type";
        public const string MessageIdKey = "id";
        public const string GroupHeader = "groupheader";
    }
}
