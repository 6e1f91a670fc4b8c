/*
 * Replaces the bottom tab bar's appearance tracker with one that recolours tabs after the standard
 * MAUI styling. Tabs whose position differs from SelectedItemId are painted white. When the
 * current subscription is inactive, the tabs at positions 1 and 2 are greyed and disabled. The
 * selected tab's colour is applied last.
 */
using Google.Android.Material.BottomNavigation;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Maui.Controls.Platform.Compatibility;
using Android.Content;
using Android.Graphics.Drawables;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Maui.Helpers;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Models;

namespace ObveDex.Maui;

public class CustomShellRenderer : ShellRenderer
{
    public CustomShellRenderer(Context context) : base(context)
    {
    }

    protected override IShellBottomNavViewAppearanceTracker CreateBottomNavViewAppearanceTracker(ShellItem shellItem)
    {
        // Each shell item gets its own tracker instance tied to this renderer.
        return new BottomNavView(this, shellItem);
    }
}

public class BottomNavView : ShellBottomNavViewAppearanceTracker
{
    public BottomNavView(IShellContext context, ShellItem shellItem) : base(context, shellItem)
    {
    }

    public override void SetAppearance(BottomNavigationView bottomView, IShellAppearanceElement appearance)
    {
        // Do everything Microsoft does first
        base.SetAppearance(bottomView, appearance);

        // The first child of the bottom view is assumed to be the menu view that holds one child
        // per tab.
        var bottomMenu = bottomView.GetChildAt(0) as BottomNavigationMenuView;
        var selectedTabItemId = bottomMenu.SelectedItemId;

        // Give every tab that is not selected a white background
        for (int i = 0; i < bottomMenu.ChildCount; i++)
        {
            if (i != selectedTabItemId)
            {
                bottomMenu.GetChildAt(i).Background = new PaintDrawable(Microsoft.Maui.Graphics.Colors.White.ToAndroid());
            }
        }

        var subscriptionService = DependencyResolver.Resolve<ISubscriptionService>();

        // The subscription service is resolved on each appearance update, so a change in
        // subscription state shows the next time appearance is applied.
        if (subscriptionService.CurrentSubscription.IsInactiveSubscription)
        {
            bottomMenu.GetChildAt(1).Background = new PaintDrawable(Microsoft.Maui.Graphics.Color.FromArgb("#F2F0EE").ToAndroid());
            bottomMenu.GetChildAt(1).Enabled = false;
            bottomMenu.GetChildAt(2).Background = new PaintDrawable(Microsoft.Maui.Graphics.Color.FromArgb("#F2F0EE").ToAndroid());
            bottomMenu.GetChildAt(2).Enabled = false;
        }

        // Give the selected tab item its own background colour instead
        var selectedTabMenu = bottomMenu.GetChildAt(selectedTabItemId);
        // This runs after the inactive-subscription block, so a selected tab at position 1 or 2
        // keeps this colour rather than the grey.
        selectedTabMenu.Background = new PaintDrawable(Microsoft.Maui.Graphics.Color.FromArgb("#3C1053").ToAndroid());
    }
}
