/*
 * Opens the system app-details settings screen for a hard-coded package name and ignores any
 * failure.
 */
using System;
using Android.Content;
using Android.Net;
using ObveDex.Core.Interfaces.Services;

namespace ObveDex.Droid
{
    public class SettingsService_Droid : ISettingsService
    {
        public void OpenSettings()
        {
            try
            {
                Android.Content.Intent intent = new Android.Content.Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
                intent.AddFlags(ActivityFlags.NewTask);
                // The package name comes from this literal rather than the running context, so the
                // screen shown is always for that fixed package.
                Android.Net.Uri uri = Android.Net.Uri.FromParts("package", "com.lannozas", null);
                intent.SetData(uri);
                Android.App.Application.Context.StartActivity(intent);
            }
            catch (Exception) { }
        }
    }
}
