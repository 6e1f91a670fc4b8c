/*
 * Loads and caches SkiaSharp typefaces for two chart fonts. The asset file name is chosen by
 * runtime platform, and the file is read through a file system service resolved from the component
 * container. Each getter fills its own static field on the first call and returns that field
 * afterwards. An unknown platform, a missing asset or an exception stores SKTypeface.Default
 * instead, so later calls return that fallback without retrying.
 */
using System;
using ObveDex.Core;
using SkiaSharp;
using Xamarin.Forms;

namespace ObveDex.Controls.Charts
{
    public static class FontTypeService
    {
        /// <summary>
        /// Null until the first call to the Book getter; stays null while no typeface has been
        /// stored.
        /// </summary>
        static SKTypeface fontGothamBookFamily;
        static SKTypeface fontGothamMediumFamily;

        public static SKTypeface GetGothamBookFontFamily()
        {
            if (fontGothamBookFamily != null)
                return fontGothamBookFamily;

            var fileName = string.Empty;
            // Only "Android" and "iOS" get a file name, and the names differ by platform, e.g.
            // "GothamBook.otf" versus "Gotham-Book.otf".
            if (Device.RuntimePlatform == "Android")
                fileName = "GothamBook.otf";
            else if (Device.RuntimePlatform == "iOS")
                fileName = "Gotham-Book.otf";
            // Any other platform gets the default typeface without touching the file system.
            if (string.IsNullOrEmpty(fileName))
            {
                fontGothamBookFamily = SKTypeface.Default;
                return fontGothamBookFamily;
            }

            try
            {
                var localFileSystemService = ComponentContainer.Current.Resolve<ILocalFileSystemService>();
                var fontStream = localFileSystemService.GetStreamFromAssets(fileName);
                // A missing asset stream yields the default typeface rather than an exception.
                if (fontStream == null)
                {
                    fontGothamBookFamily = SKTypeface.Default;
                    return fontGothamBookFamily;
                }

                fontGothamBookFamily = SKTypeface.FromStream(fontStream);
            }
            catch (Exception e)
            {
                // Errors from resolving the service or loading the font are printed and swallowed,
                // and the default typeface is cached.
                e.Print();
                fontGothamBookFamily = SKTypeface.Default;
            }

            return fontGothamBookFamily;
        }

        /// <summary>
        /// Follows the same steps as the Book getter, with the Medium asset names and its own cache
        /// field.
        /// </summary>
        public static SKTypeface GetGothamMediumFontFamily()
        {
            if (fontGothamMediumFamily != null)
                return fontGothamMediumFamily;

            var fileName = string.Empty;
            if (Device.RuntimePlatform == "Android")
                fileName = "GothamMedium.otf";
            else if (Device.RuntimePlatform == "iOS")
                fileName = "Gotham-Medium.otf";
            if (string.IsNullOrEmpty(fileName))
            {
                fontGothamMediumFamily = SKTypeface.Default;
                return fontGothamMediumFamily;
            }

            try
            {
                var localFileSystemService = ComponentContainer.Current.Resolve<ILocalFileSystemService>();
                var fontStream = localFileSystemService.GetStreamFromAssets(fileName);
                if (fontStream == null)
                {
                    fontGothamMediumFamily = SKTypeface.Default;
                    return fontGothamMediumFamily;
                }

                fontGothamMediumFamily = SKTypeface.FromStream(fontStream);
            }
            catch (Exception e)
            {
                e.Print();
                fontGothamMediumFamily = SKTypeface.Default;
            }

            return fontGothamMediumFamily;
        }
    }
}
