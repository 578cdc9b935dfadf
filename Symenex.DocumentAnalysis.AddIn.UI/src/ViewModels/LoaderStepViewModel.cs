/*
 * Holds one loading step's titles and percentage, plus a State that raises a change notice only
 * when it takes a new value. Title, ShortTitle and Percent raise no notices, so the view sees
 * changes to them only if it reads them again.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class LoaderStepViewModel : BaseViewModel
    {
        private LoaderStepState _state;

        public LoaderStepViewModel(string title, string shortTitle, int percent)
        {
            Title = title;
            ShortTitle = shortTitle;
            Percent = percent;
        }

        public int Percent { get; set; }
        public string Title { get; set; }
        public string ShortTitle { get; set; }

        public LoaderStepState State
        {
            get { return _state; }
            set
            {
                if (value == _state)
                    return;

                _state = value;
                OnPropertyChanged();
            }
        }
    }
}
