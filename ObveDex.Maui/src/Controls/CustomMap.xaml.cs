/*
 * Extends the map with a replaceable list of custom pins that raises PropertyChanged only when a
 * different list instance is assigned.
 */
using Microsoft.Maui.Maps;
using Microsoft.Maui.Controls.Maps;

namespace ObveDex.Maui.Controls;

public class CustomMap : Microsoft.Maui.Controls.Maps.Map
{
    List<CustomPin> customPins;

    public CustomMap()
    {
    }

    /// <summary>
    /// Only this constructor sets a list.
    /// </summary>
    public CustomMap(List<CustomPin> pins) => CustomPins = pins;

    public CustomMap(MapSpan mapSpan) : base(mapSpan)
    {
    }

    public List<CustomPin> CustomPins
    {
        get => customPins;
        set
        {
            if (Equals(customPins, value))
                return;

            customPins = value;
            OnPropertyChanged();
        }
    }
}
