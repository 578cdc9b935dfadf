/*
 * Holds a settings content view model together with its title, both fixed at construction.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
  public class SettingsDialogPreviousContent : BaseViewModel
  {
    public SettingsDialogPreviousContent( SettingsContentViewModel content, string title )
    {
      Content = content;
      Title = title;
    }

    public SettingsContentViewModel Content { get; private set; }

    public string Title { get; private set; }
  }
}
