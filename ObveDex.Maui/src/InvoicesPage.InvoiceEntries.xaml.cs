/*
 * Builds the row template for invoice items, where each row is a vertical stack of controls bound
 * to one item's view model. Its accessibility descriptions, editable expiry date, OCR text and PDF
 * flag come from that model, and a button hands over the item itself.
 */
using Microsoft.Maui.Controls;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class InvoicesPage : ContentPageBase
{
    private static DataTemplate CreateInvoiceItemTemplate()
    {
        // The factory runs for each realized row, so every row gets its own controls bound to that
        // row's BindingContext.
        return new DataTemplate(() =>
        {
            var layout = new VerticalStackLayout();

            var amountLabel = new Label();
            amountLabel.SetBinding(SemanticProperties.DescriptionProperty, nameof(InvoiceItemViewModel.AmountAccessibility));
            layout.Children.Add(amountLabel);

            var expiryDateEntry = new Entry();
            expiryDateEntry.SetBinding(SemanticProperties.DescriptionProperty, nameof(InvoiceItemViewModel.ExpiredDateAccessibility));
            // TwoWay pushes user edits back into ExpiryDate.
            expiryDateEntry.SetBinding(Entry.TextProperty, nameof(InvoiceItemViewModel.ExpiryDate), BindingMode.TwoWay);
            layout.Children.Add(expiryDateEntry);

            var ocrEntry = new Entry();
            ocrEntry.SetBinding(SemanticProperties.DescriptionProperty, nameof(InvoiceItemViewModel.OcrAccessibility));
            ocrEntry.SetBinding(Entry.TextProperty, nameof(InvoiceItemViewModel.OCR), BindingMode.TwoWay);
            layout.Children.Add(ocrEntry);

            var hasPdfCheckBox = new CheckBox();
            hasPdfCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(InvoiceItemViewModel.HasPDF), BindingMode.TwoWay);
            layout.Children.Add(hasPdfCheckBox);

            var itemButton = new Button();
            // "." binds the whole current item, so the command parameter is the row's view model.
            itemButton.SetBinding(Button.CommandParameterProperty, ".");
            layout.Children.Add(itemButton);

            return layout;
        });
    }
}
