using System;
using Xamarin.Forms.Platform.Android;
using AEntry = Xamarin.Forms.Entry;

namespace ObveDex.Droid
{
    /// <summary>
    /// This Renderer removes the bottom border ("line") on a Xamarin.Forms.Entry control on the Android platform.
    /// Furthermore, a custom cursor drawable is set on the Native Android control.
    /// </summary>
	public class BorderlessEntryRenderer_Droid : EntryRenderer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ObveDex.Droid.BorderlessEntryRenderer_Droid"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		public BorderlessEntryRenderer_Droid (Android.Content.Context context) : base (context) {}

        /// <summary>
        /// Element changed
        /// </summary>
        /// <param name="e">E</param>
		protected override void OnElementChanged (ElementChangedEventArgs<AEntry> e)
		{
		    try
		    {
		        base.OnElementChanged(e);

		        if (e.OldElement == null)
		        {
		            this.Control.Background = null;

		            if ((int) Android.OS.Build.VERSION.SdkInt >= 29)
		            {
		                Control.SetTextCursorDrawable(Resource.Drawable.boarderless_entry_cursor);
		            }
		            else
		            {
		                var fieldCursorDrawableRes = Android.Runtime.JNIEnv.FindClass(typeof(Android.Widget.TextView));
		                var CursorDrawableResFieldID = Android.Runtime.JNIEnv.GetFieldID(fieldCursorDrawableRes, "mCursorDrawableRes", "I");
		                Android.Runtime.JNIEnv.SetField(Control.Handle, CursorDrawableResFieldID, Resource.Drawable.boarderless_entry_cursor);
		            }
		        }
		    }
		    catch (Exception)
		    {
		        // Ignore
		    }
		}

        /// <inheritdoc />
        protected override void OnDetachedFromWindow()
        {
            if (Element == null)
            {
                return;
            }

            base.OnDetachedFromWindow();
        }
    }
}
