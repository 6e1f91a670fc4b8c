/*
 * Carries the selected indices from a CheckboxPopup, exactly the list its page reported on Done.
 */
using System;
using System.Collections.Generic;

namespace ObveDex.Maui.Controls.CustomPopups;

public class PopupClosedEventArgs : EventArgs
{
    public List<int> SelectedIndices { get; private set; }

    public PopupClosedEventArgs(List<int> selectedIndices)
    {
        SelectedIndices = selectedIndices;
    }
}
