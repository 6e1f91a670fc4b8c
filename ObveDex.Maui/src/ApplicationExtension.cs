/*
 * Reads named colours from the application's resource dictionary so code can use theme colours
 * without repeating keys. Every method does the same lookup on each call and returns the entry
 * only when it is a Color, otherwise null, so callers must be ready for null. Several keys differ
 * from the method names, for example AccentColor reads "Accent" and WidgetGreenColor reads
 * "WidgetGreen".
 */
using Microsoft.Maui.Graphics;

namespace ObveDex.Maui;

public static class ApplicationExtension
{ 
    public static Color PrimaryColor(this Application application)
    {
        // The is-pattern both checks the type and casts, so a value of any other type falls
        // through to null.
        if (application.Resources["PrimaryColor"] is Color primaryColor)
        {
            return primaryColor;
        }

        return null;
    }

    /// <summary>
    /// Reads its own "SecondPrimaryColor" entry, and nothing falls back to PrimaryColor when that
    /// entry is not a Color.
    /// </summary>
    public static Color SecondPrimaryColor(this Application application)
    {
        if (application.Resources["SecondPrimaryColor"] is Color primaryColor)
        {
            return primaryColor;
        }

        return null;
    }

    public static Color DarkPrimaryColor(this Application application)
    {
        if (application.Resources["DarkPrimaryColor"] is Color primaryColor)
        {
            return primaryColor;
        }

        return null;
    }

    /// <summary>
    /// The key is "Accent", not "AccentColor".
    /// </summary>
    public static Color AccentColor(this Application application)
    {
        if (application.Resources["Accent"] is Color accentColor)
        {
            return accentColor;
        }

        return null;
    }

    /// <summary>
    /// Reads "TextColor" directly; no light or dark variant is chosen here.
    /// </summary>
    public static Color TextColor(this Application application)
    {
        if (application.Resources["TextColor"] is Color textColor)
        {
            return textColor;
        }

        return null;
    }

    /// <summary>
    /// Reads "DarkAccent", a separate entry that is not derived from the base accent colour.
    /// </summary>
    public static Color DarkAccentColor(this Application application)
    {
        if (application.Resources["DarkAccent"] is Color darkAccentColor)
        {
            return darkAccentColor;
        }

        return null;
    }

    /// <summary>
    /// The three widget colours read "WidgetGreen", "WidgetOrange" and "WidgetRed", without a Color
    /// suffix.
    /// </summary>
    public static Color WidgetGreenColor(this Application application)
    {
        if (application.Resources["WidgetGreen"] is Color widgetGreenColor)
        {
            return widgetGreenColor;
        }

        return null;
    }

    public static Color WidgetOrangeColor(this Application application)
    {
        if (application.Resources["WidgetOrange"] is Color widgetOrangeColor)
        {
            return widgetOrangeColor;
        }        

        return null;
    }

    public static Color WidgetRedColor(this Application application)
    {
        if (application.Resources["WidgetRed"] is Color widgetRedColor)
        {
            return widgetRedColor;
        }

        return null;
    }

    public static Color ButtonClickColor(this Application application)
    {
        if (application.Resources["ButtonClickColor"] is Color buttonClickColor)
        {
            return buttonClickColor;
        }

        return null;
    }

    /// <summary>
    /// The key is "AccentPink".
    /// </summary>
    public static Color AccentPinkColor(this Application application)
    {
        if (application.Resources["AccentPink"] is Color accentPinkColor)
        {
            return accentPinkColor;
        }

        return null;
    }   

    /// <summary>
    /// PlainWhite and LightPurple use their method names as keys exactly.
    /// </summary>
    public static Color PlainWhite(this Application application)
    {
        if (application.Resources["PlainWhite"] is Color plainWhiteColor)
        {
            return plainWhiteColor;
        }

        return null;
    }     
    
    public static Color LightPurple(this Application application)
    {
        if (application.Resources["LightPurple"] is Color lightPurpleColor)
        {
            return lightPurpleColor;
        }

        return null;
    }     
    /// <summary>
    /// As with the others, callers must handle null before passing this colour on.
    /// </summary>
    public static Color DisabledColor(this Application application)
    {
        if (application.Resources["DisabledColor"] is Color disabledColor)
        {
            return disabledColor;
        }

        return null;
    }
}
