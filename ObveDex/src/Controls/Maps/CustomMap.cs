using Xamarin.Forms.Maps;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace ObveDex.Controls.Maps
{
    public class CustomMap : Map
    {
        List<CustomPin> customPins;

        /// <summary>
        /// The pins for this map.
        /// </summary>
        public List<CustomPin> CustomPins
        {
            get => customPins;
            set
            {
                if (Equals(CustomPins, value))
                    return;

                customPins = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A custom map object that can contains pins with more functionality.
        /// </summary>
        /// <param name="pins">Custom pins for the map.</param>
        public CustomMap(List<CustomPin> pins)
        {
            CustomPins = pins;
        }

        /// <summary>
        /// A custom map object that can contains pins with more functionality.
        /// </summary>
        /// <param name="mapSpan">A span for the current spot of the map. Will focus on this area at startup.</param>
        public CustomMap(MapSpan mapSpan) : base(mapSpan)
        {

        }

        /// <summary>
        /// Raises the HideViewEvent.
        /// </summary>
        public void HideView()
        {
            HideViewEvent?.Invoke(this, null);
        }

        /// <summary>
        /// Event that is raised when HideView is called.
        /// </summary>
        public event EventHandler HideViewEvent;
    }
}
