/*
 * Code-behind for a page whose whole layout comes from its XAML, compiled at build time; the
 * constructor adds no behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ObveDex.Core;
using ObveDex.CMS;
using Xamarin.Forms.Maps;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using BitmapCS_CORE_BASIC;

namespace ObveDex {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServicesPage : ContentPage {
        public ServicesPage() {
            // This loads the page's XAML; elements named in the markup stay null until it has run,
            // so any later setup must follow this call.
            InitializeComponent();
        }
    }
}
