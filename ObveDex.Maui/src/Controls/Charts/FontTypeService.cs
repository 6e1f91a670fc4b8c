/*
 * Loads three custom typefaces for Skia chart drawing and keeps each one in a static field after
 * the first call. Each getter returns the cached typeface if there is one. Otherwise it picks a
 * font file for Android or iOS and reads it from the app assets through the registered
 * ILocalFileSystemService. It falls back to SKTypeface.Default when no platform matches, no stream
 * comes back, or loading throws. The fallback is cached as well, so a failed load is never
 * retried.
 */
using ObveDex.Core;

using Microsoft.Maui.Devices;

using SkiaSharp;

using ObveDex.Maui.Utils;

namespace ObveDex.Maui.Controls.Charts;

/// <summary>
/// Class containing our fonts throughout the app
/// </summary>
public static class FontTypeService
{
	#region Fonts And String Values

	private static SKTypeface fontSKSansRegularFamily;
	private static SKTypeface fontSKSansBlackFamily;
	private static SKTypeface fontSKSansBoldFamily;

	#endregion

	#region Public methods

	public static SKTypeface GetSKSansRegularFontFamily()
	{
		// A non-null field means an earlier call already resolved the typeface, possibly to the
		// Default fallback.
		if (fontSKSansRegularFamily != null)
		{
			return fontSKSansRegularFamily;
		}

		var fileName = string.Empty;

		// Both platforms use the same file; any other platform leaves the name empty and gets the
		// default typeface.
		if (DeviceInfo.Platform == DevicePlatform.Android)
		{
			fileName = "SKSansRegular.otf";
		}
		else if (DeviceInfo.Platform == DevicePlatform.iOS)
		{
			fileName = "SKSansRegular.otf";
		}

		if (string.IsNullOrEmpty(fileName))
		{
			fontSKSansRegularFamily = SKTypeface.Default;
			return fontSKSansRegularFamily;
		}

		try
		{
			var stream = Utils.Services.GetService<ILocalFileSystemService>().GetStreamFromAssets(fileName);
			if (stream == null)
			{
				fontSKSansRegularFamily = SKTypeface.Default;
				return fontSKSansRegularFamily;
			}
			fontSKSansRegularFamily = SKTypeface.FromStream(stream);
		}
		catch (Exception e)
		{
			// An exception from resolving the service, reading the asset or parsing the font is
			// printed and swallowed, and the default typeface is kept.
			e.Print();
			fontSKSansRegularFamily = SKTypeface.Default;
		}

		return fontSKSansRegularFamily;
	}

	/// <summary>
	/// Same lookup, fallback and caching as the regular font, for the black weight.
	/// </summary>
	public static SKTypeface GetSKSansBlackFontFamily()
	{
		if (fontSKSansBlackFamily != null)
		{
			return fontSKSansBlackFamily;
		}

		var fileName = string.Empty;
		if (DeviceInfo.Platform == DevicePlatform.Android)
		{
			fileName = "SKSansBlack.otf";
		}
		else if (DeviceInfo.Platform == DevicePlatform.iOS)
		{
			fileName = "SKSansBlack.otf";
		}

		if (string.IsNullOrEmpty(fileName))
		{
			fontSKSansBlackFamily = SKTypeface.Default;
			return fontSKSansBlackFamily;
		}

		try
		{
			var stream = Utils.Services.GetService<ILocalFileSystemService>().GetStreamFromAssets(fileName);
			if (stream == null)
			{
				fontSKSansBlackFamily = SKTypeface.Default;
				return fontSKSansBlackFamily;
			}
			fontSKSansBlackFamily = SKTypeface.FromStream(stream);
		}
		catch (Exception e)
		{
			e.Print();
			fontSKSansBlackFamily = SKTypeface.Default;
		}

		return fontSKSansBlackFamily;
	}

	/// <summary>
	/// Same pattern again, for the bold weight.
	/// </summary>
	public static SKTypeface GetSKSansBoldFontFamily()
	{
		if (fontSKSansBoldFamily != null)
		{
			return fontSKSansBoldFamily;
		}

		var fileName = string.Empty;
		if (DeviceInfo.Platform == DevicePlatform.Android)
		{
			fileName = "SKSansBold.otf";
		}
		else if (DeviceInfo.Platform == DevicePlatform.iOS)
		{
			fileName = "SKSansBold.otf";
		}

		if (string.IsNullOrEmpty(fileName))
		{
			fontSKSansBoldFamily = SKTypeface.Default;
			return fontSKSansBoldFamily;
		}

		try
		{
			var stream = Utils.Services.GetService<ILocalFileSystemService>().GetStreamFromAssets(fileName);
			if (stream == null)
			{
				fontSKSansBoldFamily = SKTypeface.Default;
				return fontSKSansBoldFamily;
			}
			fontSKSansBoldFamily = SKTypeface.FromStream(stream);
		}
		catch (Exception e)
		{
			e.Print();
			fontSKSansBoldFamily = SKTypeface.Default;
		}

		return fontSKSansBoldFamily;
	}

	#endregion
}
