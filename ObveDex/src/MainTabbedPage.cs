/*
 * Tabbed page whose tabs come from its markup and which consumes hardware back presses.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    public partial class MainTabbedPage : TabbedPage
    {
        public MainTabbedPage()
        {
            // Builds the tabs declared in the markup.
            InitializeComponent();
        }

        // Disable back button
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the default back navigation is
            // skipped.
            return true;
        }
    }
}
