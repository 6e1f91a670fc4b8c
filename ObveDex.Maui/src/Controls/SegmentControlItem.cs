
/*
 * Holds the settings for one item: text, fonts, icon, selection flag, orientation (horizontal by
 * default), spacing (7 by default), a free Tag and an optional View.
 */
namespace ObveDex.Maui.Controls
{
    public class SegmentControlItem
    {
        public string Text { get; set; }
        public string FontFamily { get; set; }

        public string IconSource { get; set; }

        public string IconFontFamily { get; set; }
        public bool IsSelected { get; set; }

        public StackOrientation ItemOrientation { get; set; } = StackOrientation.Horizontal;

        public double Spacing { get; set; } = 7;

        public object Tag { get; set; }

        public View Content { get; set; }
    }
}
