/*
 * State of a loader step: None, InProgress or Done, with None as the default value 0.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public enum LoaderStepState
    {
        None,
        InProgress,
        Done
    }
}
