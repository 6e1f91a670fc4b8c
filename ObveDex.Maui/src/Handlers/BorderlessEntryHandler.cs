/*
 * Android entry handler that builds a plain AppCompatEditText. Only when the bound view is a
 * BorderlessEntry does it make the background tint transparent and hook focus changes to show or
 * hide the soft keyboard. Other Entry views get the base behaviour unchanged.
 */
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Microsoft.Maui.Handlers;
using ObveDex.Maui.Controls;
using Color = Android.Graphics.Color;
using AppCompatEditText = AndroidX.AppCompat.Widget.AppCompatEditText;

namespace ObveDex.Maui.Handlers;

public class BorderlessEntryHandler : EntryHandler
{
    protected override AppCompatEditText CreatePlatformView()
    {
        return new AppCompatEditText(Context);
    }

    protected override void ConnectHandler(AppCompatEditText platformView)
    {
        base.ConnectHandler(platformView);

        if (VirtualView is BorderlessEntry entry)
        {
            // A transparent tint list hides the tinted line that the edit text's default
            // background draws.
            platformView.BackgroundTintList = ColorStateList.ValueOf(Color.Transparent);
            platformView.FocusChange += UnfocusedSubscription;
        }
    }
    
    private void UnfocusedSubscription(object sender, global::Android.Views.View.FocusChangeEventArgs args)
    {
        // The input method service is looked up again on every focus change. Gaining focus asks
        // for the keyboard implicitly, and losing focus hides it for this view's window token.
        Android.Views.InputMethods.InputMethodManager inputMethodManager = (Android.Views.InputMethods.InputMethodManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.InputMethodService);
        if (args.HasFocus)
        {
            inputMethodManager.ShowSoftInput(PlatformView, Android.Views.InputMethods.ShowFlags.Implicit);
        }
        else
        {
            inputMethodManager.HideSoftInputFromWindow(PlatformView.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
        }
    }
}
