/*
 * Holds one onboarding slide's image, title and subtitle without change notifications; IsLastItem
 * flags the final slide.
 */
namespace ObveDex.Maui.ViewModels;

public class OnboardingItemViewModel
{
    public string ImageSource { get; set; }
    public string Title { get; set; }
    public string Subtitle { get; set; }
    public bool IsLastItem { get; set; } = false;

}
