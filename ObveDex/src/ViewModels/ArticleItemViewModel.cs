/*
 * Holds one invoice row for binding, with name, amount and VAT texts, and works out its text
 * colour, font families and top margin from the flags and the margin number.
 */
using System.ComponentModel;
using PropertyChanged;
using Xamarin.Forms;

namespace ObveDex.ViewModels
{
        public class ArticleItemViewModel : INotifyPropertyChanged
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public string VatValue { get; set; }
            public bool IsDiscount { get; set; }
            public string TextColor => IsDiscount ? "#dc237a" : "black";
            public event PropertyChangedEventHandler PropertyChanged;
            public bool BoldName {get;set;}
            public bool BoldValue { get; set; }
            public string NameFontFamily => BoldName ? boldFont : defaultFont;
            public string ValueFontFamily => BoldValue ? boldFont : defaultFont;
            public int Margin { get; set; }
            /// <summary>
            /// Only the top edge gets the margin, so a Margin of 8 gives Thickness(0, 8, 0, 0).
            /// </summary>
            public Thickness MarginBinding => new Thickness(0, Margin, 0, 0);

        /// <summary>
        /// Both fonts are looked up when the object is built, so Application.Current must already
        /// exist and hold these keys as OnPlatform&lt;string&gt;, whose conversion gives the
        /// current platform's value.
        /// </summary>
        string boldFont = (string)(OnPlatform<string>)Application.Current.Resources["GothamMediumFont"];
        string defaultFont = (string)(OnPlatform<string>)Application.Current.Resources["GothamBookFont"];
    }
}
