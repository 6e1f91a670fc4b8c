/*
 * Wires an invoice row's views to item properties by path, so its accessibility descriptions,
 * expiry date, OCR text, PDF visibility and PDF button parameter follow each view's binding
 * context.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using MvvmHelpers;
using ObveDex.Core.POCOModels;
using ObveDex.Maui.Data.Messages;
using ObveDex.Maui.Enums;
using ObveDex.Maui.Services;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using Syncfusion.Maui.TabView;

namespace ObveDex.Maui;

public partial class InvoicesPage : ContentPageBase
{
    /// <summary>
    /// Each path is a string resolved later against the view's own binding context, and nameof
    /// keeps the paths in step when a property is renamed.
    /// </summary>
    private static void BindInvoiceItem(View amountView, View expiryDateView, Label expiryDateLabel, View ocrView, Label ocrLabel, View pdfView, Button showPdfButton)
    {
        amountView.SetBinding(SemanticProperties.DescriptionProperty, nameof(InvoiceItemViewModel.AmountAccessibility));
        expiryDateView.SetBinding(SemanticProperties.DescriptionProperty, nameof(InvoiceItemViewModel.ExpiredDateAccessibility));
        expiryDateLabel.SetBinding(Label.TextProperty, nameof(InvoiceItemViewModel.ExpiryDate));
        ocrView.SetBinding(SemanticProperties.DescriptionProperty, nameof(InvoiceItemViewModel.OcrAccessibility));
        ocrLabel.SetBinding(Label.TextProperty, nameof(InvoiceItemViewModel.OCR));
        pdfView.SetBinding(VisualElement.IsVisibleProperty, nameof(InvoiceItemViewModel.HasPDF));
        // The "." path binds the parameter to the binding context object itself, so the command
        // gets the whole item rather than a single property.
        showPdfButton.SetBinding(Button.CommandParameterProperty, ".");
    }
}
