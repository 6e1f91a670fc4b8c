/*
 * Draws the Forms CustomMap on Android with Google Maps, colouring each marker by its pin's label
 * and showing a custom info window. OnElementChanged takes the pin list from the element,
 * CreateMarker gives each new marker a small coloured icon, and OnMapReady registers this class
 * for info windows, marker clicks and window closing. A click moves the camera and opens the
 * window; GetInfoWindow shrinks every icon, enlarges the chosen one and fills a layout from the
 * matching CustomPin; closing shrinks them all again. Every handler loops over customPins, so
 * OnElementChanged must have run first.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ObveDex.Controls.Maps;
using ObveDex.Droid.Renderers;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using Android.Views;
using Android.App;
using ObveDex.Models;
using Java.Lang;
using System;
using Xamarin.Essentials;
using Android.Widget;

[assembly: ExportRenderer(typeof(CustomMap), typeof(CustomMapRenderer_Droid))]
namespace ObveDex.Droid.Renderers
{
    #region Renderer
    public class CustomMapRenderer_Droid : MapRenderer, GoogleMap.IInfoWindowAdapter, GoogleMap.IOnMarkerClickListener
    {
        /// <summary>
        /// Pins of the attached CustomMap; handlers search it to match native markers back to their
        /// data.
        /// </summary>
        List<CustomPin> customPins;


        public CustomMapRenderer_Droid(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);

            // NewElement is null when the renderer is detached, so the list is only replaced when
            // a map is attached.
            if (e.NewElement != null)
            {
                var formsMap = (CustomMap)e.NewElement;
                customPins = formsMap.CustomPins;

            }
            
        }

        protected override void OnMapReady(GoogleMap map)
        {
            base.OnMapReady(map);
            // Registering here makes this class answer GetInfoWindow and OnMarkerClick, and hooks
            // the close event that restores the small icons.
            NativeMap.SetInfoWindowAdapter(this);
            NativeMap.InfoWindowClose += NativeMap_InfoWindowClose;
            NativeMap.SetOnMarkerClickListener(this);
            // Hides the my-location button and the map toolbar.
            map.UiSettings.MyLocationButtonEnabled = false;
            map.UiSettings.MapToolbarEnabled = false;

        }

        private void NativeMap_InfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
        }
        /// <summary>
        /// Undoes the enlarged icon GetInfoWindow put on the opened marker by giving every pin's
        /// marker its small icon again.
        /// </summary>
        private void NativeMap_InfoWindowClose(object sender, GoogleMap.InfoWindowCloseEventArgs e)
        {
            foreach (var pin in customPins)
            {
                var marker = GetMarkerForPin(pin);
                // The three known labels get green, jelly or orange pins; any other label, null
                // included, gets black.
                switch (pin.Label)
                {
                    case "Åtgärdat":
                        marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.greenPinSmall));
                        break;
                    case "Planerat avbrott":
                        marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.jellyPinSmall));
                        break;
                    case "Driftstörning":
                        marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.orangePinSmall));
                        break;
                    default:
                        marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.blackPinSmall));
                        break;
                }
            }
        }

        /// <summary>
        /// Called by the base renderer for each Forms pin; Label becomes the title, Address the
        /// snippet, and the icon follows the same label mapping used when icons are reset.
        /// </summary>
        protected override MarkerOptions CreateMarker(Pin pin)
        {
            var marker = new MarkerOptions();
            marker.SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude));
            marker.SetTitle(pin.Label);
            marker.SetSnippet(pin.Address);
            switch (pin.Label)
            {
                case "Åtgärdat":
                    marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.greenPinSmall));
                    break;
                case "Planerat avbrott":
                    marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.jellyPinSmall));
                    break;
                case "Driftstörning":
                    marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.orangePinSmall));
                    break;
                default:
                    marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.blackPinSmall));
                    break;
            }
            return marker;
        }
        /// <summary>
        /// Returning a view here replaces the whole window, so Google Maps does not ask
        /// GetInfoContents.
        /// </summary>
        public Android.Views.View GetInfoWindow(Marker marker)
        {
            // Resets every marker to its small icon first, so only the marker being opened ends up
            // enlarged.
            foreach (var pin in customPins)
            {
                var googleMapPin = GetMarkerForPin(pin);
                var label = pin.Label;
                switch (label)
                {
                    case "Åtgärdat":
                        googleMapPin.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.greenPinSmall));
                        break;
                    case "Planerat avbrott":
                        googleMapPin.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.jellyPinSmall));
                        break;
                    case "Driftstörning":
                        googleMapPin.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.orangePinSmall));
                        break;
                    default:
                        googleMapPin.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.blackPinSmall));
                        break;
                }
            }
            // With no inflater, null lets Google Maps fall back to GetInfoContents and then its
            // default window.
            if (Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService) is LayoutInflater inflater)
            {   
                // The marker is matched to its CustomPin by exact position; no match throws
                // instead of showing an empty window.
                var customPin = MarkerToCustomPin(marker);
                if (customPin == null)
                {
                    throw new System.Exception("Custom pin not found");
                }

                Android.Views.View view = inflater.Inflate(Resource.Layout.InfoWindowLayout, null);

                try
                {
                    // Known labels switch to their large icon; any other label keeps the small
                    // black pin.
                    switch (customPin.Label)
                    {
                        case "Åtgärdat":
                            marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.greenPin));
                            break;
                        case "Planerat avbrott":
                            marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.jellyPin));
                            break;
                        case "Driftstörning":
                            marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.orangePin));
                            break;
                        default:
                            marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.blackPinSmall));
                            break;
                    }
                }
                catch (System.Exception)
                {
                }
                try
                {
                    TextView titleLabel = view.FindViewById<TextView>(Resource.Id.title);
                    TextView secondLabel = view.FindViewById<TextView>(Resource.Id.second);
                    TextView infoLabel = view.FindViewById<TextView>(Resource.Id.text);
                    TextView secondTextLabel = view.FindViewById<TextView>(Resource.Id.second_text);
                    TextView thirdTextLabel = view.FindViewById<TextView>(Resource.Id.third_text);
                    TextView thirdLabel = view.FindViewById<TextView>(Resource.Id.third);
                    TextView directionsText = view.FindViewById<TextView>(Resource.Id.directions_text);

                    // Caps each text at 80% of the display width in pixels, e.g. 864 px on a 1080
                    // px screen.
                    var maxWidth = (int) (DeviceDisplay.MainDisplayInfo.Width*0.8 );


                    // The third title and text are hidden together when either is empty; their
                    // text is still set below.
                    if (string.IsNullOrEmpty(customPin.ThirdText)||string.IsNullOrEmpty(customPin.ThirdTitle))
                    {
                        directionsText.Visibility = ViewStates.Gone;
                        thirdLabel.Visibility = ViewStates.Gone;
                    }
                    // View IDs and pin fields pair up by code, not by name: second_text shows
                    // SecondTitle, third_text SecondText, third ThirdTitle and directions_text
                    // ThirdText.
                    if (titleLabel != null)
                    {
                        titleLabel.Text = customPin.FirstTitle;
                        titleLabel.SetMaxWidth(maxWidth);
                    }
                    if (infoLabel != null)
                    {
                        infoLabel.Text = customPin.FirstText;
                        infoLabel.SetMaxWidth(maxWidth);
                    }
                    if (secondTextLabel != null)
                    {
                        secondTextLabel.Text = customPin.SecondTitle;
                        secondTextLabel.SetMaxWidth(maxWidth);
                    }
                    if (thirdTextLabel != null)
                    {
                        thirdTextLabel.Text = customPin.SecondText;
                        thirdTextLabel.SetMaxWidth(maxWidth);
                    }
                    if (thirdLabel != null)
                    {
                        thirdLabel.Text = customPin.ThirdTitle;
                        thirdLabel.SetMaxWidth(maxWidth);
                    }
                    if (directionsText != null)
                    {
                        directionsText.Text = customPin.ThirdText;
                        directionsText.SetMaxWidth(maxWidth);
                    }
                    if (secondLabel != null)
                    {
                        // The InfoText row is hidden when empty, but its text and width are still
                        // set.
                        if (string.IsNullOrEmpty(customPin.InfoText))
                        {
                            secondLabel.Visibility = ViewStates.Gone;
                        }
                        secondLabel.Text = customPin.InfoText;
                        secondLabel.SetMaxWidth(maxWidth);
                    }
                }
                catch (System.Exception)
                {
                }
                return view;
            }
            return null;
        }

        
        /// <summary>
        /// Builds a Forms Position from the marker and compares it with each pin; if several pins
        /// share a position the first wins, and null means none matched.
        /// </summary>
        private CustomPin MarkerToCustomPin(Marker annotation)
        {
            var position = new Xamarin.Forms.Maps.Position(annotation.Position.Latitude, annotation.Position.Longitude);
            foreach (var pin in customPins)
            {
                if (pin.Position == position)
                {
                    return pin;
                }
            }
            return null;


        }

        /// <summary>
        /// Google Maps only calls this when GetInfoWindow returns null; null here leaves the
        /// default window.
        /// </summary>
        public Android.Views.View GetInfoContents(Marker marker)
        {
            return null;
        }

        public bool OnMarkerClick(Marker marker)
        {
            // The zoom is truncated, e.g. 12.6 becomes 12, and the animation keeps that whole
            // level.
            int zoomLevel = (int)NativeMap.CameraPosition.Zoom;
            // Targets a point 90 / 2^zoom degrees north of the marker, so the marker sits below
            // screen centre with room above for the window; at zoom 10 that is 90/1024 ≈ 0.088°.
            LatLng newLatLng = new LatLng(marker.Position.Latitude + 90 / System.Math.Pow(2, (double)zoomLevel), marker.Position.Longitude);
            CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngZoom(newLatLng, zoomLevel);
            NativeMap.AnimateCamera(cameraUpdate,500,null);
            marker.ShowInfoWindow();
            
            // True consumes the click, so Google Maps skips its own camera move and window
            // opening, which is why ShowInfoWindow is called above.
            return true;
        }
    }
}
#endregion
