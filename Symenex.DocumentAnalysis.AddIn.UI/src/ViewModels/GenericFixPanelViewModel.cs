/*
 * Drives the Fix and Fix All commands for items repaired through an IGenericFixService. FixCommand
 * fixes only the selected source. FixAllCommand and Fix() both run FixInstances, which fixes every
 * unfixed non-anchor source under one undo record and then sets the item's IsFixed. Each command
 * run is wrapped in a FixAssistant, which receives the telemetry feature name, the group name, the
 * instance count and whether any source returned FixResult.Error.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.Services;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class GenericFixPanelViewModel : BaseViewModel, IFixTool
    {
        private readonly Document _document;
        private readonly IGenericFixService _fixService;
        private readonly ItemViewModel _item;
        private readonly ILiveLinkService _liveLink;
        private readonly IResultItemContainer _container;

        public GenericFixPanelViewModel(Document document, ItemViewModel item, IGenericFixService fixService, ILiveLinkService liveLink, IResultItemContainer container)
        {
            _document = document;
            _item = item;
            _liveLink = liveLink;
            _container = container;
            _fixService = fixService;

            // WPF asks CanFix and CanFixAll to decide whether the matching buttons are enabled.
            FixCommand = new DelegateCommand(OnFix, CanFix);
            FixAllCommand = new DelegateCommand(OnFixAll, CanFixAll);
        }

        public ICommand FixCommand { get; private set; }
        public ICommand FixAllCommand { get; private set; }

        public string FixButtonText
        {
            get
            {
                return Resources.ResultItemFixTermsButtonText;
            }
        }

        public string FixAllButtonText
        {
            get
            {
                return Resources.ResultItemFixAllTermsButtonText;
            }
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task. The result is true when no
        /// source returned FixResult.Error.
        /// </summary>
        public System.Threading.Tasks.Task<bool> Fix()
        {
            // Keeps the fix all behaviour
            return System.Threading.Tasks.Task.FromResult(FixInstances());
        }

        private bool FixInstances()
        {
            // anyFixSucceeded becomes true only inside the guarded block, so an item with FixType
            // None or no sources ends with IsFixed false.
            bool anyFixSucceeded = false;
            bool anyFixFailed = false;


            if (_item.FixType != FixType.None && _item.ChildrenFromCurrentDocument != null && _item.ChildrenFromCurrentDocument.Count > 0)
            {
                var undoRecordName = _fixService.GetUndoRecordName(_item.FixType);
                using (new CustomUndoRecord(_document, undoRecordName))
                {
                    try
                    {
                        anyFixSucceeded = true;

                        foreach ( // Don't fix anchors but skip them here
                            var source in _item.ChildrenFromCurrentDocument.Where(src => !src.Anchor))
                        {
                            // Sources that are already fixed are skipped and change neither flag.
                            // If every non-anchor source is already fixed, the item is marked
                            // fixed.
                            if (!source.IsFixed)
                            {
                                var result = _fixService.Fix(_item, source, false);
                                // A result other than Fixed clears success without necessarily
                                // counting as a failure. Example: results Fixed then Error leave
                                // the item unfixed, and the method returns false.
                                anyFixSucceeded &= result == FixResult.Fixed;
                                anyFixFailed |= result == FixResult.Error;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // After an exception the item is marked not fixed and the method returns
                        // false.
                        AddinLogger.Instance.RecordException(e);
                        anyFixSucceeded = false;
                        anyFixFailed = true;
                    }
                }
            }

            _item.IsFixed = anyFixSucceeded;
            return !anyFixFailed;
        }

        /// <summary>
        /// Enabled only while the item is unfixed, it has a non-anchor source, and the selected
        /// source is itself unfixed.
        /// </summary>
        private bool CanFix()
        {
            bool canExecute;

            if (_item.IsFixed)
            {
                canExecute = false;
            }
            else if (_item.ChildrenFromCurrentDocumentCountExcludeAnchor > 0)
            {
                canExecute = !_item.ChildrenFromCurrentDocument[_item.SelectedChildIndex].IsFixed;
            }
            else
            {
                canExecute = false;
            }

            return canExecute;
        }

        private void OnFix()
        {
            string telemetryFeatureName = _container.FeatureNameForTelemetry;
            string controlType = _item.GroupName;

            using (var fixAssistant = new FixAssistant(_document, _liveLink, _item?.Data, Resources.WarningMessageFixErrors, telemetryFeatureName, controlType, 1, "Fix Single Issue"))
            {
                var undoRecordName = _fixService.GetUndoRecordName(_item.FixType);
                using (new CustomUndoRecord(_document, undoRecordName))
                {
                    var currentSource = _item.ChildrenFromCurrentDocument[_item.SelectedChildIndex];
                    FixResult result = _fixService.Fix(_item, currentSource, true);
                    fixAssistant.AnyFixErrors = (result == FixResult.Error);
                }
            }
        }

        /// <summary>
        /// Needs an unfixed item whose group is listed in MultiFixGroups and at least two
        /// non-anchor sources.
        /// </summary>
        private bool CanFixAll()
        {
            return
                !_item.IsFixed &&
                _item.AnalysisContext.MultiFixGroups.Contains(_item.GroupName)
                && _item.ChildrenFromCurrentDocumentCountExcludeAnchor > 1;
        }

        private void OnFixAll()
        {
            string telemetryFeatureName = _container.FeatureNameForTelemetry;
            string controlType = _item.GroupName;
            // Counts only unfixed non-anchor sources. Example: four non-anchor sources with one
            // already fixed gives 3.
            var numOfFixableInstances =
                _item.ChildrenFromCurrentDocument.Count(s => (!s.IsFixed && !s.Anchor));

            using (var fixAssistant = new FixAssistant(_document, _liveLink, _item?.Data, Resources.WarningMessageFixErrors, telemetryFeatureName, controlType, numOfFixableInstances, "Fix All Issues"))
            {
                using (new WaitCursor())
                {
                    fixAssistant.AnyFixErrors = !FixInstances();
                }
            }
        }

    }
}
