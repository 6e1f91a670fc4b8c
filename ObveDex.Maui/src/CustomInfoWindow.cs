/*
 * Builds a custom info window for a marker on Google Maps on Android. It looks up the pin data
 * linked to the marker through MapHelper and inflates the custom_info_window layout. It fills the
 * layout's text views with the pin's first, second and third title and text pairs plus an info
 * line, and caps every label at 80% of the display width. Empty optional rows are hidden. Any
 * exception is logged and returned as null, and GetInfoContents also returns null, so in that case
 * the map shows its default window.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using ObveDex.Maui.Controls;
using ObveDex.Maui.Helpers;
using Android;
using AndroidX.CoordinatorLayout.Widget;
using View = Android.Views.View;

public class CustomInfoWindow : Java.Lang.Object, GoogleMap.IInfoWindowAdapter
{
    public View GetInfoWindow(Android.Gms.Maps.Model.Marker marker)
    {
        View mView = new Android.Views.View(Android.App.Application.Context);

        try
        {
            var LocationPin = MapHelper.GetCustomPin(marker);

            //Inflating the view.
            var inflater = Android.App.Application.Context.GetSystemService("layout_inflater") as LayoutInflater;
            // Inflated with no parent view because the map, not a view hierarchy, displays the
            // returned view.
            mView = inflater.Inflate(Resource.Layout.custom_info_window, null);

            //Get Id's
            var titleLabel = mView.FindViewById<TextView>(Resource.Id.infoWindowTitle);
            var infoLabel = mView.FindViewById<TextView>(Resource.Id.idInfoTxt);
            var firstStatus = mView.FindViewById<TextView>(Resource.Id.infoStatus);
            var secondTitle = mView.FindViewById<TextView>(Resource.Id.infoPingTitle);
            var secondStatus = mView.FindViewById<TextView>(Resource.Id.infoPing);
            var thirdTitle = mView.FindViewById<TextView>(Resource.Id.infoTimeStatus);
            var thirdStatus = mView.FindViewById<TextView>(Resource.Id.infoTime);

            // Display width is in pixels, so a 1080-pixel-wide screen gives 1080 * 0.8 = 864, and
            // longer text wraps within 864 pixels.
            var maxWidth = (int)(DeviceDisplay.MainDisplayInfo.Width * 0.8);

            // The third row is hidden as a pair when either its title or its text is empty, so
            // neither shows alone. This runs before the null checks below, so a layout lacking
            // either id throws here and reaches the catch.
            if(string.IsNullOrEmpty(LocationPin.ThirdText) || string.IsNullOrEmpty(LocationPin.ThirdTitle))
            {
                thirdStatus.Visibility = ViewStates.Gone;
                thirdTitle.Visibility = ViewStates.Gone;
            }

            // Each label is filled only if the layout has its id; a missing one comes back null
            // and is skipped.
            if (titleLabel != null)
            {
                //Assign values received from custompin object.
                titleLabel.Text = LocationPin.FirstTitle;
                titleLabel.SetMaxWidth(maxWidth);
            }

            if (firstStatus != null)
            {
                //Assign values received from custompin object.
                firstStatus.Text = LocationPin.FirstText;
                firstStatus.SetMaxWidth(maxWidth);
            }

            if (secondTitle != null)
            {
                //Assign values received from custompin object.
                secondTitle.Text = LocationPin.SecondTitle;
                secondTitle.SetMaxWidth(maxWidth);
            }

            if (secondStatus != null)
            {
                //Assign values received from custompin object.
                secondStatus.Text = LocationPin.SecondText;
                secondStatus.SetMaxWidth(maxWidth);
            }

            if (thirdTitle != null)
            {
                //Assign values received from custompin object.
                thirdTitle.Text = LocationPin.ThirdTitle;
                thirdTitle.SetMaxWidth(maxWidth);
            }

            if (thirdStatus != null)
            {
                //Assign values received from custompin object.
                thirdStatus.Text = LocationPin.ThirdText;
                thirdStatus.SetMaxWidth(maxWidth);
            }

            if (infoLabel != null)
            {
                //Assign values received from custompin object.
                if (string.IsNullOrEmpty(LocationPin.InfoText))
                {
                    infoLabel.Visibility = ViewStates.Gone;
                }

                infoLabel.Text = LocationPin.InfoText;
                infoLabel.SetMaxWidth(maxWidth);
            }
        }
        catch (Exception ex)
        {
            // The full exception is logged under the class name, and null tells the map to fall
            // back to GetInfoContents.
            Android.Util.Log.Error(nameof(CustomInfoWindow), ex.ToString());
            return null;
        }

        return mView;
    }

    /// <summary>
    /// Only reached when GetInfoWindow returns null; returning null here too makes the map use its
    /// default window.
    /// </summary>
    public View GetInfoContents(Marker p0)
    {
        return null;
    }
}
