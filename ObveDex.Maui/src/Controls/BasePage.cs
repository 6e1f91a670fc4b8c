/*
 * Page that passes _navigationResult to PageDisappearing subscribers when it disappears, then
 * detaches every handler.
 */
using System;
using ObveDex.Maui.Views;

namespace ObveDex.Maui.Controls;

public class BasePage<T> : ContentPageBase
{
    protected T _navigationResult;

    public event Action<T> PageDisappearing;

    protected override void OnDisappearing()
    {
        PageDisappearing?.Invoke(_navigationResult);
        if (PageDisappearing is not null)
        {
            // Handlers are removed after they run, so a later disappearance does not call them
            // again.
            foreach (Action<T> d in PageDisappearing.GetInvocationList())
            {
                PageDisappearing -= d;
            }
        }

        base.OnDisappearing();
    }
}
