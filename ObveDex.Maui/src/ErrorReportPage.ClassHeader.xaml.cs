using Maui.Skeleton;

using Microsoft.Maui.Controls;
using Maui.Skeleton.Helpers;

namespace ObveDex.Maui;

/// <summary>
/// Provides menu navigation for the app's inside net error report options.
/// </summary>
public partial class ErrorReportPage : Views.ContentPageBase
{
}
