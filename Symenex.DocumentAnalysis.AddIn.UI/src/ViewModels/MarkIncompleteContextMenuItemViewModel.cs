/*
 * Represents one "mark incomplete" context menu entry. It holds the marker's title, body, prefix,
 * postfix and style, and builds the preview markup in Header through the Insertion it is given.
 * When clicked, it records a telemetry event and asks the Insertion to insert the marker text with
 * a named undo step.
 */
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class MarkIncompleteContextMenuItemViewModel : BaseViewModel
    {
        private readonly Insertion _insertion;
        private readonly IExtendedLogger _logger;

        private string _body;
        private string _postfix;
        private string _prefix;
        private string _style;
        private string _title;

        public MarkIncompleteContextMenuItemViewModel(Insertion insertion)
        {
            OnClick = new DelegateCommand(OnClickHandler);

            _insertion = insertion;
            _logger = AddinLogger.Instance;
        }

        public ICommand OnClick { get; private set; }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Prefix
        {
            get { return _prefix; }
            set
            {
                _prefix = value;
                OnPropertyChanged("Prefix");
            }
        }

        public string Postfix
        {
            get { return _postfix; }
            set
            {
                _postfix = value;
                OnPropertyChanged("Postfix");
            }
        }

        public string Header
        {
            // Header is rebuilt from the current parts on every read, and no change notification
            // is raised for it when those parts change.
            get { return _insertion.GetMarkupToInsert(Body, Prefix, Postfix, Title, Style); }
        }

        public string Body
        {
            get { return _body; }
            set
            {
                _body = value;
                OnPropertyChanged("Body");
            }
        }

        public string Style
        {
            get { return _style; }
            set
            {
                _style = value;
                OnPropertyChanged("Style");
            }
        }

        private void OnClickHandler()
        {
            // For example, Title "TBD" produces the event name "Mark Incomplete - TBD".
            var eventName = string.Format("Mark Incomplete - {0}", Title);
            _logger.RecordEvent(eventName, null, null);
            // The fifth argument is true only when Body has text. The undo label combines the
            // resource label with the title, for example "<label> - TBD".
            _insertion.InsertText(
                Body,
                Prefix,
                Postfix,
                Style,
                !string.IsNullOrEmpty(Body),
                string.Format("{0} - {1}", Resources.MarkIncompleteUndoLabel, Title));
        }
    }
}
