/*
 * Shows a CheckboxPage's content as a popup sized to the main display. When Done is pressed, it
 * closes and raises PopupClosed with the page's selected indices. Cancel closes it without raising
 * the event.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using System.Collections.Generic;

namespace ObveDex.Maui.Controls.CustomPopups;

public class CheckboxPopup : Popup
{
    private CheckboxPage _checkboxPage;

    public event EventHandler<PopupClosedEventArgs> PopupClosed;

    public CheckboxPopup(List<string> itemsSource, List<int> selectedIndices)
    {
        // The page object is kept only to hold its event subscriptions; the popup displays its
        // Content, not the page itself.
        _checkboxPage = new CheckboxPage(itemsSource, selectedIndices);
        _checkboxPage.DoneClicked += OnDoneClicked;
        _checkboxPage.CancelClicked += OnCancelClicked;
        Content = _checkboxPage.Content;

        SetResponsiveSize();
    }

    private void SetResponsiveSize()
    {
        var displayInfo = DeviceDisplay.MainDisplayInfo;
        var screenWidth = displayInfo.Width / displayInfo.Density;
        var screenHeight = displayInfo.Height / displayInfo.Density;
        
        // Width and Height are in pixels, so dividing by Density gives device-independent units: a
        // 1080×2400 display at density 2.75 is about 392.7×872.7, giving a popup of about 314×524.
        Size = new Size(screenWidth * 0.8, screenHeight * 0.6);
    }

    private void OnDoneClicked(object sender, List<int> e)
    {
        Cleanup();
        // Raised after Close has been called, passing on the list received from the page
        // unchanged.
        PopupClosed?.Invoke(this, new PopupClosedEventArgs(e));
    }

    private void OnCancelClicked(object sender, EventArgs e)
    {
        Cleanup();
    }

    /// <summary>
    /// Unsubscribing before closing means no second Done or Cancel from the page reaches this popup
    /// again.
    /// </summary>
    private void Cleanup()
    {
        _checkboxPage.DoneClicked -= OnDoneClicked;
        _checkboxPage.CancelClicked -= OnCancelClicked;
        Close();
    }
}
