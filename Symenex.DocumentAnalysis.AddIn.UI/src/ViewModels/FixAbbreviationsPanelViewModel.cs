/*
 * Fixes abbreviation result items through an AbbreviationsFixService built from the document, the
 * dashboard and the results view model's abbreviation manager. Fix and Fix All both run
 * FixInstances, which repairs every unfixed non-anchor source, or the item as a whole, inside one
 * custom undo record; the single Fix command repairs only the selected source. The command
 * predicates gate these actions by fix state, fix type and source counts, and each command wraps
 * its work in a FixAssistant that is told whether any fix failed with an error.
 */
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class FixAbbreviationsPanelViewModel : BaseViewModel, IFixTool
    {
        private readonly Document _document;
        private readonly IAbbreviationsFixService _fixService;
        private readonly ItemViewModel _item;
        private readonly ILiveLinkService _liveLink;
        private readonly AbbreviationsResultsViewModel _resultVieModel;
        
        public FixAbbreviationsPanelViewModel(Document document, ItemViewModel item, ILiveLinkService liveLink, DashboardViewModelBase dashboard, AbbreviationsResultsViewModel resultVieModel)
        {
            _document = document;
            _item = item;
            _liveLink = liveLink;

            _resultVieModel = resultVieModel;

            _fixService = new AbbreviationsFixService(_document, dashboard, resultVieModel.AbbreviationManager);

            FixCommand = new DelegateCommand(OnFix, CanFix);
            FixAllCommand = new DelegateCommand(OnFixAll, CanFixAll);
        }

        public ICommand FixCommand { get; private set; }
        public ICommand FixAllCommand { get; private set; }

        public string FixButtonText => Properties.Resources.ResultItemFixAbbreviationsButtonText;
        public string FixAllButtonText => Properties.Resources.ResultItemFixAllAbbreviationsButtonText;

        /// <summary>
        /// Is the fix applied separately or all at once?
        /// </summary>
        public bool IsFixableSeparately => _item.FixType.IsFixableSeparately();

        /// <summary>
        /// Runs synchronously and returns an already completed task whose value is true when no fix
        /// reported an error.
        /// </summary>
        public Task<bool> Fix()
        {
            return Task.FromResult(FixInstances());
        }

        /// <summary>
        /// Returns false only when a fix errored; success is stored in IsFixed instead. Example:
        /// three sources returning Fixed, Error, Fixed give success false and fixError true, so the
        /// item stays unfixed and false is returned. When the opening condition fails nothing is
        /// attempted, IsFixed is set to false and true is returned.
        /// </summary>
        private bool FixInstances()
        {
            var success = false;
            var fixError = false;
            if (_item.FixType != FixType.NotFixable && _item.ChildrenFromCurrentDocument != null && _item.ChildrenFromCurrentDocumentCount > 0)
            {
                var name = _fixService.GetUndoRecordName(_item.FixType);
                // All fixes share one undo record, so a single Undo in Word reverts the whole
                // batch.
                using (new CustomUndoRecord(_document, name))
                {
                    try
                    {
                        if (IsFixableSeparately)
                        {
                            // Fix each source.
                            success = true;
                            // Success starts true, so an item whose sources were all already fixed
                            // still counts as fixed; anchor sources are never fixed here.
                            foreach (var src in _item.ChildrenFromCurrentDocument.Where(src => src.Anchor == false))
                            {
                                if (!src.IsFixed)
                                {
                                    var result = _fixService.Fix(_item, src);
                                    success &= result == FixResult.Fixed;
                                    fixError |= result == FixResult.Error;
                                }
                            }
                        }
                        else
                        {
                            var result = _fixService.Fix(_item);
                            success = result == FixResult.Fixed;
                            fixError = result == FixResult.Error;
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception counts as an error for the whole batch.
                        AddinLogger.Instance.RecordException(e);
                        success = false;
                        fixError = true;
                    }
                }
            }
            _item.IsFixed = success;
            return !fixError;
        }

        /// <summary>
        /// With separate fixes the button follows the selected source, which is looked up by index
        /// in the full child list, anchors included; an AddToLoa fix also needs WordLoaTable to be
        /// present.
        /// </summary>
        private bool CanFix()
        {
            bool result;
            if (_item.IsFixed)
            {
                result = false;
            }
            else if (IsFixableSeparately)
            {
                if (_item.ChildrenFromCurrentDocumentCountExcludeAnchor > 0)
                {
                    result = !_item.ChildrenFromCurrentDocument[_item.SelectedChildIndex].IsFixed;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                if (_item.FixType == FixType.AddToLoa)
                {
                    result = _resultVieModel.AbbreviationManager.WordLoaTable != null;
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        private void OnFix()
        {
            var caption = _resultVieModel.Caption.CleanForTelemetry();
            var groupName = _item.GroupName;

            // The undo record closes before the assistant is disposed, because its using block is
            // nested inside; the assistant is given a fix count of one.
            using (var fixAssistant = new FixAssistant(_document, _liveLink, _item?.Data, Properties.Resources.WarningMessageFixErrors, caption, groupName, 1, "Fix Single Issue"))
            {
                var name = _fixService.GetUndoRecordName(_item.FixType);
                using (new CustomUndoRecord(_document, name))
                {
                    FixResult result;
                    if (IsFixableSeparately)
                    {
                        var src = _item.ChildrenFromCurrentDocument[_item.SelectedChildIndex];
                        result = _fixService.Fix(_item, src, true);
                    }
                    else
                    {
                        result = _fixService.Fix(_item, null, true);
                    }
                    fixAssistant.AnyFixErrors = result == FixResult.Error;
                }
            }
        }

        /// <summary>
        /// Offered only for groups listed in MultiFixGroups, only for separate fixes, and only when
        /// at least two non-anchor sources exist.
        /// </summary>
        private bool CanFixAll()
        {
            return !_item.IsFixed && _item.AnalysisContext.MultiFixGroups.Contains(_item.GroupName) && IsFixableSeparately && _item.ChildrenFromCurrentDocumentCountExcludeAnchor > 1;
        }

        private void OnFixAll()
        {
            var caption = _resultVieModel.Caption.CleanForTelemetry();
            var groupName = _item.GroupName;
            // Counts unfixed non-anchor sources: four sources with one anchor and one already
            // fixed give 2. A whole-item fix counts as one.
            var fixCount = IsFixableSeparately ? _item.ChildrenFromCurrentDocument.Count(s => !s.IsFixed && !s.Anchor) : 1;

            using (var fixAssistant = new FixAssistant(_document, _liveLink, _item?.Data, Properties.Resources.WarningMessageFixErrors, caption, groupName, fixCount, "Fix All Issues"))
            {
                using (new WaitCursor())
                {
                    fixAssistant.AnyFixErrors = !FixInstances();
                }
            }
        }
    }
}
