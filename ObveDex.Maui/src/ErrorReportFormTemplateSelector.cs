/*
 * Picks the data template for an error report form by its ErrorReportType value, with one settable
 * template property per type.
 */
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui;

public class ErrorReportFormTemplateSelector : DataTemplateSelector
{
    public DataTemplate NoneTemplate { get; set; }
    public DataTemplate FormTemplate { get; set; }
    public DataTemplate FormWithPhotoTemplate { get; set; }
    public DataTemplate FormWithPhotoGpsTemplate { get; set; }
    public DataTemplate CallTemplate { get; set; }
    public DataTemplate WebpageTemplate { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container)
    {
        // Items of any other type give null, leaving no template chosen.
        if (item is not ErrorReportType itemType)
            return null;

        switch (itemType)
        {
            case ErrorReportType.None:
                return NoneTemplate;
            case ErrorReportType.Form:
                return FormTemplate;
            case ErrorReportType.FormWithPhoto:
                return FormWithPhotoTemplate;
            case ErrorReportType.FormWithPhotoGps:
                return FormWithPhotoGpsTemplate;
            case ErrorReportType.Call:
                return CallTemplate;
            case ErrorReportType.Webpage:
                return WebpageTemplate;
            // Values outside the listed cases fall back to the None template, the same as
            // ErrorReportType.None.
            default:
                return NoneTemplate;
        }
    }
}
