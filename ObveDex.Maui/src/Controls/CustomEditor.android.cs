/*
 * An Editor subclass whose empty constructor adds no behaviour.
 */
using Microsoft.Maui.Handlers;

namespace ObveDex.Maui.Controls;

public class CustomEditor : Microsoft.Maui.Controls.Editor {
	public CustomEditor() {
	}
}
