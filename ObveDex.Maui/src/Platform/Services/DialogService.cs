/*
 * Shows a titled list dialog over the current activity and turns the user's tap into an awaitable
 * result. ShowSimpleDialog draws the rows with DialogAdapter, bridges the click callback to a
 * TaskCompletionSource and awaits it, so the caller resumes with the chosen item's Id.
 */
#if ANDROID
using Android.App;
using Android.Content;
#endif
using ObveDex.Core;

namespace ObveDex.Maui.Platform.Services
{
    public class DialogService : IDialogService
    {
        public async Task<string> ShowSimpleDialog(string title, DialogItem[]? items, bool isCancelable)
        {
#if ANDROID
            Activity? activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            var listAdapter = new DialogAdapter(activity, global::Android.Resource.Layout.SelectDialogItem, global::Android.Resource.Id.Text1, items);

            var taskCompletionSource = new TaskCompletionSource<string>();
            AlertDialog.Builder alert = new AlertDialog.Builder(activity).SetTitle(title);
            alert.SetAdapter(listAdapter, (EventHandler<DialogClickEventArgs>)((sender, args) =>
            {
                
            }));

            AlertDialog.Builder builder = alert.SetItems(items?.Select(x => x.Text).ToArray(), (sender, args) =>
            {
                // Which is the zero-based index of the tapped row, in the same order as items, so
                // it indexes items directly.
                var whichOption = args.Which;
                var option = items[whichOption];
                // TrySetResult ignores a second completion if the listener fires again before the
                // dialog closes.
                taskCompletionSource.TrySetResult(option.Id);
            });

            builder.SetCancelable(isCancelable);

            var dialog = builder.Show();
            dialog.CancelEvent += (sender, args) => taskCompletionSource.TrySetResult(string.Empty);
            var res = await taskCompletionSource.Task;

            return res;
#else
            var choice = await Application.Current.MainPage.DisplayActionSheet(title, isCancelable ? Resources.Strings.Gen_Cancel : null, null, items?.Select(x => x.Text).ToArray());
            return items?.FirstOrDefault(x => x.Text == choice)?.Id ?? choice;
#endif
        }

        public async Task<bool> ShowCheckboxDialog(string title, string content)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();

            var res = await taskCompletionSource.Task;
            return res;
        }
    }
}
