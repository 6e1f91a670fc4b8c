/*
 * Moves keyboard focus between the eleven entry fields of an error-report page. The constructor
 * builds the XAML view and attaches a handler to each entry's Focused event. Each ShowKeyboard
 * method waits 200 ms and then calls Focus() on one entry. Callers run them as fire-and-forget
 * calls.
 */
using System;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ObveDex.Services;
using ObveDex.Models;
using System.Web.Services.Description;
using AppUpdateTesting;
using static ObveDex.Services.api;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorReportPage : ContentPage
    {
        public ErrorReportPage()
        {
            // This must run before the subscriptions below, because it creates the named entry
            // controls they reference.
            InitializeComponent();
            // Each entry is paired with its own Focused handler, so adding or renaming an entry
            // means keeping this pairing in step.
            Lagpost.Focused += Entryzero_Focused;
            LagpostKommentar.Focused += Entryenn_Focused;
            LagpostDatum.Focused += Entrytwo_Focused;
            LagpostStart.Focused += Entrythree_Focused;
            LagpostUnderhallare.Focused += Entryfour_Focused;
            LagpostObservatoren.Focused += Entryfive_Focused;
            LagpostInstrument.Focused += Entrysix_Focused;
            LagpostTyp.Focused += Entryseven_Focused;
            LagpostObjekt.Focused += Entryeight_Focused;
            LagpostOvrigt.Focused += Entrynine_Focused;
            LagpostMail.Focused += Entryten_Focused;
        }
        /// <summary>
        /// Set focus to zero with around 100..200ms delay
        /// </summary>
        public async void ShowKeyboardZero()
        {
            // The delay is exactly 200 ms. Being async void, the method returns to its caller at
            // this await, and the caller cannot await the focus change.
            await System.Threading.Tasks.Task.Delay(200);
            Lagpost.Focus();
        }
        public async void ShowKeyboardEnn()
        {
            await System.Threading.Tasks.Task.Delay(200);
            LagpostKommentar.Focus();
        }
        public async void ShowKeyboardTwo()
        {
            await System.Threading.Tasks.Task.Delay(200);
            LagpostDatum.Focus();
        }
        public async void ShowKeyboardThree()
        {
            await System.Threading.Tasks.Task.Delay(200);
            LagpostStart.Focus();
        }
        public async void ShowKeyboardFour()
        {
            await System.Threading.Tasks.Task.Delay(200);
            LagpostUnderhallare.Focus();
        }
        public async void ShowKeyboardFive()
        {
            await System.Threading.Tasks.Task.Delay(200);
            LagpostObservatoren.Focus();
        }
        public async void ShowKeyboardSix()
        {
            await System.Threading.Tasks.Task.Delay(200);
            LagpostInstrument.Focus();
        }
        public async void ShowKeyboardSeven()
        {
            await System.Threading.Tasks.Task.Delay(200);
            LagpostTyp.Focus();
        }
        public async void ShowKeyboardEight()
        {
            await System.Threading.Tasks.Task.Delay(200);
            LagpostObjekt.Focus();
        }
        public async void ShowKeyboardNine()
        {
            await System.Threading.Tasks.Task.Delay(200);
            LagpostOvrigt.Focus();
        }
        /// <summary>
        /// This follows the same wait-then-focus pattern as the other ten. If several are called in
        /// quick succession, focus ends on the entry from the last call, since each waits the same
        /// 200 ms.
        /// </summary>
        public async void ShowKeyboardTen()
        {
            await System.Threading.Tasks.Task.Delay(200);
            LagpostMail.Focus();
        }
    }
}
