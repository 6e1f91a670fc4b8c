/*
 * Main launcher activity. On creation it forces light mode, runs MAUI startup, and handles the
 * launch intent in two ways: login callback queries, and notification extras. It then publishes
 * itself as Instance, starts AppCenter, requests notification permission, and creates notification
 * channels. LaunchMode is SingleTop, so later intents reach OnNewIntent, which repeats both
 * handlers. Failures during creation are logged through a lazily resolved ILoggerService.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Maps.Handlers;
using Microsoft.Maui.Storage;
using Plugin.Firebase.CloudMessaging;
using ObveDex.Core;
using ObveDex.Core.Interfaces;
using ObveDex.Core.Models;
using ObveDex.Core.Services;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.ViewModels;
using System.Globalization;
using System.Xml.XPath;
using Android.Content;
using static Java.Util.Jar.Attributes;
using static Android.OS.Bundle;
using Application = Android.App.Application;
using CommunityToolkit.Mvvm.Messaging;
using Android.Provider;
using Android.Graphics;
using Java.Net;
using Google.Android.Material.Snackbar;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using Android;
using Google.Android.Material.Navigation;
using App = Android.App.Application;
using System.Text;
using CommunityToolkit.Maui.Extensions;

namespace ObveDex.Maui;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
[IntentFilter(new[] { Android.Content.Intent.ActionView }, DataScheme = "com.lannozas", Categories = ["android.intent.category.DEFAULT", "android.intent.category.BROWSABLE"])]
public class MainActivity : MauiAppCompatActivity
{
    public static MainActivity Instance;
    private ILoggerService loggerService;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        try
        {
            Window.RequestFeature(Android.Views.WindowFeatures.ActionBar);
            this.SetTheme(Resource.Style.Maui_MainTheme);

            // API 31 (S) and later sets night mode through UiModeManager; older versions use the
            // AppCompat delegate. Both run before base.OnCreate.
            if ((int)Build.VERSION.SdkInt >= (int)Android.OS.BuildVersionCodes.S)
            {
                var uiManager = ((UiModeManager)GetSystemService(UiModeService));
                uiManager.SetApplicationNightMode((int)UiNightMode.No);
            }
            else
            {
                Delegate.SetLocalNightMode(AndroidX.AppCompat.App.AppCompatDelegate.ModeNightNo);
            }

            base.OnCreate(savedInstanceState);

            // The callback handler reads the intent's data query, while HandleIntent reads its
            // extras, so one intent can trigger both.
            HandleCallbackIntent(Intent);
            HandleIntent(Intent);

            // The saved state is passed to the map handler before any map is created.
            MapHandler.Bundle = savedInstanceState;

            Instance = this;

            AppCenter.Start("APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));

            ReferenceCalendars();

            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.PostNotifications) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, [Manifest.Permission.PostNotifications], 0);
            }

            CreateNotificationChannelIfNeeded();
        }
        catch (Exception ex)
        {
            this.LoggerService.LogException(ex, this.GetType().ToString());
        }
    }

    protected override void OnNewIntent(Android.Content.Intent intent)
    {
        base.OnNewIntent(intent);
        HandleCallbackIntent(intent);
        HandleIntent(intent);
    }

    // Handles launches through the com.lannozas scheme. A query ending in "1" resets shell
    // navigation to the root and then goes to DeviceConfirmationPage. A query ending in "0" shows
    // an alert. Any other query, or no data, does nothing.
    private async static void HandleCallbackIntent(Android.Content.Intent intent)
    {
        string action = intent?.Data?.Query;
        if(action is not null)
        {
            if (action.EndsWith("1"))
            {
                // Popping to root first leaves DeviceConfirmationPage as the only page above the
                // root.
                await (Shell.Current.Navigation).PopToRootAsync();
                await Shell.Current.GoToAsync("DeviceConfirmationPage");
            }
            else if (action.EndsWith("0"))
            {
                await DisplayAlert("Inloggningen misslyckades", "Vänligen försök igen", "OK");
            }
        }
    }

    private async static Task DisplayAlert(string title, string message, string button)
    {
        // When MainPage is null, no alert is shown.
        await Microsoft.Maui.Controls.Application.Current.MainPage?.DisplayAlert(title, message, button);
    }

    private static void HandleIntent(Android.Content.Intent intent)
    {
        // The Firebase plugin sees every intent, even one without extras.
        FirebaseCloudMessagingImplementation.OnNewIntent(intent);

        if (intent?.Extras == null)
            return;

        // These keys match the extras that the messaging service puts on the tap intent.
        var messageType = intent.Extras.GetString("type");
        var messageId = intent.Extras.GetString("id");
        var messageGroupHeader = intent.Extras.GetString("groupheader");

        if (!string.IsNullOrEmpty(messageType))
        {
            // Saving these preferences lets code that is not yet listening for messenger messages
            // still find out which notification was tapped.
            Preferences.Set("messageId", messageId);
            Preferences.Set("messageType", messageType);
            Preferences.Set("notificationTapped", true);

            if (messageType.Equals(PushMessageType.Driftmeddelanden.ToString()))
            {
                // Only the two known types are broadcast; other non-empty types are just stored.
                WeakReferenceMessenger.Default.Send(new OperatingInfoNotificationMessage(messageId));
            }
            else if (messageType.Equals(PushMessageType.Bevakning.ToString()))
            {
                WeakReferenceMessenger.Default.Send(new MonitorNotificationMessage(messageId));
            }
        }
    }

    private void CreateNotificationChannelIfNeeded()
    {
        // Notification channels exist from API 26 onwards, so earlier versions skip creating them.
        if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
        {
            CreateNotificationChannel();
        }
    }

    private void CreateNotificationChannel()
    {
        var notificationManager = (NotificationManager)GetSystemService(NotificationService);
        // The channel ids must equal the PushMessageType names, because the messaging service uses
        // the message type as the channel id.
        var channel = new NotificationChannel("Driftmeddelanden", "Driftmeddelanden", NotificationImportance.High)
        {
            Description = "Pushnotiser för driftmeddelanden"
        };

        notificationManager.CreateNotificationChannel(channel);

        var monitorChannel = new NotificationChannel("Bevakning", "Bevakning", NotificationImportance.High)
        {
            Description = "Pushnotiser för bevakning av anläggning"
        };

        notificationManager.CreateNotificationChannel(monitorChannel);

        // The plugin's own notifications go to the Bevakning channel and use the same small icon.
        FirebaseCloudMessagingImplementation.ChannelId = monitorChannel.Id;
        FirebaseCloudMessagingImplementation.SmallIconRef = Resource.Drawable.notification_icon;
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
    {
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    private void ReferenceCalendars()
    {
        // Creates a UmAlQuraCalendar and discards it; nothing else here uses the instance.
        new UmAlQuraCalendar();
    }

    // Resolves the logger on first use and caches it in the field.
    protected ILoggerService LoggerService => loggerService ?? (loggerService = DependencyResolver.Resolve<ILoggerService>());
}
