/*
 * Declares an Entry subclass that adds no members or behavior of its own.
 */
using Xamarin.Forms;

namespace ObveDex.Controls
{
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry() { }
    }
}
