/*
 * Builds in code a layout that shows a bound QR code image above a cancel button, shown only while
 * the inherited binding context's IsQrCodeVisible is true.
 */
using Microsoft.Maui.Controls;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class AgreementSubscribePage : ContentPageBase
{
    private View CreateBankIdView()
    {
        var cancelTap = new TapGestureRecognizer();
        // The path is only a property name, so it resolves against whatever binding context the
        // view inherits.
        cancelTap.SetBinding(
            TapGestureRecognizer.CommandProperty,
            nameof(AgreementSubscribeViewModel.CancelBankIdCommand));

        var qrCodeLayout = new VerticalStackLayout();
        qrCodeLayout.SetBinding(
            VisualElement.IsVisibleProperty,
            nameof(AgreementSubscribeViewModel.IsQrCodeVisible));
        // With this recognizer, a tap anywhere on the layout also runs the cancel command.
        qrCodeLayout.GestureRecognizers.Add(cancelTap);

        var qrCodeImage = new Image();
        qrCodeImage.SetBinding(
            Image.SourceProperty,
            nameof(AgreementSubscribeViewModel.QrCodeImage));

        var cancelButton = new Button();
        cancelButton.SetBinding(
            Button.CommandProperty,
            nameof(AgreementSubscribeViewModel.CancelBankIdCommand));

        qrCodeLayout.Children.Add(qrCodeImage);
        qrCodeLayout.Children.Add(cancelButton);

        return qrCodeLayout;
    }
}
