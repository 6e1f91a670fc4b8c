/*
 * Renders the rows of the choice dialog: an array adapter that takes the platform's default row
 * view for each DialogItem and restyles its one text view with a 16sp font, at most two lines and
 * a left-hand icon from the item's Icon value.
 */
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using ObveDex.Core;
using static Android.Resource;
using View = Android.Views.View;

namespace ObveDex.Maui.Platform.Services
{
    public class DialogAdapter : ArrayAdapter<DialogItem>
    {
        public DialogAdapter(global::Android.Content.Context context, int resource, int textViewResourceId, DialogItem[] objects) : base(context, resource, textViewResourceId, objects)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = base.GetView(position, convertView, parent);
            DialogItem listItemText = GetItem(position);
            TextView textView = view.FindViewById<TextView>(Id.Text1); //got the text view from view 
            textView.SetTextSize(ComplexUnitType.Sp, 16f); //set the font size if you want to
            textView.SetMaxLines(2);
            textView.SetCompoundDrawablesWithIntrinsicBounds(GetDrawable(listItemText.Icon), 0, 0, 0);
            return view;
        }

        int GetDrawable(string path)
        {
            // Returns resource id 0 for any path, which Android reads as no drawable.
            return 0;
        }

    }
}
