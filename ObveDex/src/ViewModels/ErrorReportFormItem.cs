/*
 * Holds the data gathered by one fault report form. Only the phone number is checked: it is
 * wrapped in a validatable object with a rule that rejects an empty value. The other fields are
 * plain values that PropertyChanged.Fody wires to the PropertyChanged event.
 */
using ObveDex.Core;
using ObveDex.Resources;
using System.Collections.Generic;
using System.ComponentModel;

namespace ObveDex.ViewModels
{
    public class ErrorReportFormItem : INotifyPropertyChanged
    {
        public ErrorReportFormItem()
        {   
              // Phone is created here, so a new form never has a null Phone. An empty number fails
              // with the Strings.Validation_Telephone message.
              Phone = new ValidatableObject<string>(new List<IValidationRule<string>>
            {
                new IsNotNullOrEmptyRule<string>(Strings.Validation_Telephone)
            });

        }

        public ValidatableObject<string> Phone { get; set; }

        public string Description  { get; set; }

        public string[] Errorflow { get; set; }
      
        public double? Longitude  { get; set; }
        
        public double? Latitude { get; set; }
        
        public byte[] Attachment { get; set; }

        public bool HasPhoto { get; set; }

        public bool HasPosition { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
