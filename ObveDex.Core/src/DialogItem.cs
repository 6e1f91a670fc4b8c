/*
 * A dialog choice whose ToString returns Text, so any list that shows items by ToString displays
 * Text.
 */
namespace ObveDex.Core
{
    public class DialogItem
    {
        public string Text { get; set; }
        public string Icon { get; set; }
        public string Id { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
