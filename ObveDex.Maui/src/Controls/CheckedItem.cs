/*
 * Holds one list entry's position, checked state and label text.
 */
namespace ObveDex.Maui.Controls
{
    public class CheckedItem
    {
        public int Position { get; set; }

        public bool IsChecked { get; set; }

        public string Text { get; set; }
    }
}
