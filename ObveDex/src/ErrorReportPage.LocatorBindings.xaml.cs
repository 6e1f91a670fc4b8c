/*
 * Sets up the error report form's bindings in code against the view model supplied by
 * App.ViewModelLocator. Every binding names that view model as its explicit source. The
 * description editor, the photo button, the phone validator entry and its error label bind through
 * paths that start with a property named ErrorReportFormItem. The paths are assembled with nameof,
 * so renaming a member changes the path along with it.
 */
using Xamarin.Forms;
using ObveDex.Domain;
using ObveDex.Service.Contracts;
using Newtonsoft.Json;
using ObveDex.ViewModels;
using Xamarin.Forms.Xaml;
using ObveDex.Core;
using System;
using System.Globalization;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorReportPage : ContentPage
    {
        public ErrorReportPage()
        {
            InitializeComponent();

            // The binding context must be assigned before the bindings below, since each one
            // passes BindingContext as its source.
            BindingContext = App.ViewModelLocator.ErrorReportViewModel;

            // Produces the path "ErrorReportFormItem.Description", which relies on the view model
            // exposing a property named exactly like the type.
            DescriptionEditor.SetBinding(Editor.TextProperty,
                            new Binding(string.Format("{0}.{1}", nameof(ErrorReportFormItem), nameof(ErrorReportFormItem.Description)),
                                        mode: BindingMode.TwoWay,
                                        source: BindingContext));

            // The add-photo button is visible only while HasPhoto is false; ConvertBack inverts as
            // well, so the TwoWay binding writes back the opposite value.
            AddPhoto.SetBinding(VisualElement.IsVisibleProperty,
                            new Binding(string.Format("{0}.{1}", nameof(ErrorReportFormItem), nameof(ErrorReportFormItem.HasPhoto)),
                                        mode: BindingMode.TwoWay,
                                        converter: new InverseBoolConverter(),
                                        source: BindingContext));

            // OneTime binding reads the command once, so a command the view model replaces later
            // is not picked up.
            AddPhoto.SetBinding(Button.CommandProperty,
                            new Binding(nameof(ErrorReportViewModel.CameraCommand),
                                        mode: BindingMode.OneTime,
                                        source: BindingContext));

            PhoneValidatorEntry.SetBinding(Entry.TextProperty, new Binding($"{nameof(ErrorReportFormItem)}.{nameof(ErrorReportFormItem.Phone)}.{nameof(ValidatableObject<string>.Value)}", mode: BindingMode.TwoWay, source: BindingContext));
            PhoneValidatorEntry.SetBinding(ValidatorEntry.TextChangedCommandProperty, new Binding(nameof(ErrorReportViewModel.PhoneTextChangedCommand), source: BindingContext));
            // TwoWay on IsValid lets the entry and the view model each change the validity flag,
            // while ErrorLabel shows the matching Error text.
            PhoneValidatorEntry.SetBinding(ValidatorEntry.IsValidProperty, new Binding($"{nameof(ErrorReportFormItem)}.{nameof(ErrorReportFormItem.Phone)}.{nameof(ValidatableObject<string>.IsValid)}", mode: BindingMode.TwoWay, source: BindingContext));
            ErrorLabel.SetBinding(Label.TextProperty, new Binding($"{nameof(ErrorReportFormItem)}.{nameof(ErrorReportFormItem.Phone)}.{nameof(ValidatableObject<string>.Error)}", source: BindingContext));

            ErrorReportButton.SetBinding(Button.CommandProperty,
                            new Binding(nameof(ErrorReportViewModel.ErrorReportCommand),
                                        mode: BindingMode.OneTime,
                                        source: BindingContext));
            
        }

        private class InverseBoolConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Anything that is not the bool true yields true; for example, true gives false,
                // and false or null gives true.
                return !(value is bool b && b);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return !(value is bool b && b);
            }
        }
    }
}
