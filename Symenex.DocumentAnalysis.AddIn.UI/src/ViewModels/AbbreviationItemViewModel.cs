/*
 * Provides the view model for one abbreviation result in the abbreviations tile, with commands
 * that rewrite the selected occurrence in the Word document as the abbreviated form, the expanded
 * form or an inline definition. Each command checks that the item has occurrences in the current
 * document and is not in the definition group. It then records telemetry, opens a custom undo
 * record and hands the selected child occurrence to AbbreviationsFixService. Live link is paused
 * around the edit and restored afterwards. The parsed Definition is also read by the document
 * abbreviations tile when removing, editing or adding custom abbreviations.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Abbreviations;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Application = Microsoft.Office.Interop.Word.Application;
using Symenex.DocumentAnalysis.AnalysisClient.Data;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using UserControl = System.Windows.Controls.UserControl;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    class AbbreviationItemViewModel : ItemViewModel
    {
        private readonly IData _data;
        private readonly AbbreviationsResultsViewModel _parentViewModel;
        /// <summary>
        /// The parent is kept as the more specific AbbreviationsResultsViewModel because
        /// InsertUsingFix needs its AbbreviationManager and every command reads its Caption for
        /// telemetry. Its Dashboard is also forwarded to the base.
        /// </summary>
        public AbbreviationItemViewModel(AbbreviationsResultsViewModel parent, Result apiResult,
            IAnalysisContextWordUi analysisContext, string caption, IData data, IBookmarker bookmarker,
            MicroEngineGroup category, ILiveLinkService liveLink)
            : base(parent, apiResult, analysisContext, parent.Dashboard, caption, data, bookmarker, category, liveLink)
        {
            _parentViewModel = parent;
            _data = data;
            InsertAbbreviationCommand = new DelegateCommand(
                InsertAbbreviation,
                CanInsertAbbreviation
            );
            InsertDescriptionCommand = new DelegateCommand(
                InsertDescription,
                CanInsertDescription
            );
            InsertDefinitionCommand = new DelegateCommand(
                InsertDefinition,
                CanInsertDefinition
            );
        }

        /// <summary>
        /// Parses the item title back into an abbreviation. The WordML form is used when the title
        /// carries formatting, and the plain title otherwise. Returns null when
        /// Abbreviation.FromDisplayForm cannot parse it, so callers must null-check. A new object
        /// is built on every read, so changes to the returned definition are not kept by this item.
        /// </summary>
        public AbbreviationDefinition Definition
        {
            get
            {
                AbbreviationDefinition definition = null;
                var titleText = IsTitleWordML
                    ? new WordText(TitleWordML)
                    : WordText.FromStringWithNoFormatting(Title);
                var abbreviation = Abbreviation.FromDisplayForm(titleText);
                if (abbreviation != null)
                {
                    definition = new AbbreviationDefinition(abbreviation);
                }

                return definition;
            }
        }

        public ICommand InsertAbbreviationCommand { get; private set; }
        public ICommand InsertDescriptionCommand { get; private set; }
        public ICommand InsertDefinitionCommand { get; private set; }

        private void InsertAbbreviation()
        {
            var properties = new Dictionary<string, string>
            {
                { "Tile", _parentViewModel.Caption.CleanForTelemetry() }
            };
            Logger.RecordEvent("Insert Abbreviation", properties);
            // The fix runs inside the using block, so the undo record is disposed right after the
            // edit and the change is labelled with this undo text.
            using (new CustomUndoRecord(_data.DocumentObject,
                Resources.AbbreviateExpandedFormUndoText))
            {
                InsertUsingFix(FixType.AbbreviateExpandedForm);
            }
        }

        private void InsertDescription()
        {
            var properties = new Dictionary<string, string>
            {
                { "Tile", _parentViewModel.Caption.CleanForTelemetry() }
            };
            Logger.RecordEvent("Insert Abbreviation Expanded Form", properties);
            using (new CustomUndoRecord(_data.DocumentObject, Resources.ExpandAbbreviationUndoText))
            {
                InsertUsingFix(FixType.ExpandAbbreviation);
            }
        }

        private void InsertDefinition()
        {
            var properties = new Dictionary<string, string>
            {
                { "Tile", _parentViewModel.Caption.CleanForTelemetry() }
            };
            Logger.RecordEvent("Insert Abbreviation Definition", properties);
            using (new CustomUndoRecord(_data.DocumentObject, Resources.UseInlineDefinitionUndoText))
            {
                InsertUsingFix(FixType.UseInlineDefinition);
            }
        }

        /// <summary>
        /// All three insert commands share this path and differ only in the FixType they pass. The
        /// occurrence that is changed is the child at SelectedChildIndex within
        /// ChildrenFromCurrentDocument.
        /// </summary>
        private void InsertUsingFix(FixType fixType)
        {
            // we need to pause live link while we insert something manually
            // so as not to confuse the live link watchdog
            var wasRunning = false;
            // Captured before the edit so the check below can tell whether pending changes came
            // from this insertion or were already queued.
            var havePendingChanges = LiveLink.HavePendingChanges;
            if (LiveLink.IsRunning)
            {
                wasRunning = true;
                LiveLink.Stop(false);
            }

            // The Can* guards require at least one child that is not the anchor before a command
            // can run, which is what makes this index lookup expected to hit an existing child.
            var childViewModel = ChildrenFromCurrentDocument[SelectedChildIndex];
            var fixWorker = new AbbreviationsFixService(_data.DocumentObject, Dashboard, _parentViewModel.AbbreviationManager);
            var result = fixWorker.Fix(this, childViewModel, true, fixType);
            // Only FixResult.Error shows a warning. Any other result is treated as done without a
            // message.
            if (result == FixResult.Error)
            {
                ShowWarningDialog(Resources.WarningMessageEditAbbreviation);
            }

            // Pending changes that appear only because of this edit are discarded, so live link
            // does not treat the add-in's own insertion as user edits. Changes that were pending
            // beforehand are kept.
            if (!havePendingChanges && LiveLink.HavePendingChanges)
            {
                LiveLink.ClearPendingChanges();
            }

            // Live link is restarted only if it was running on entry, so a stopped live link stays
            // stopped.
            if (wasRunning)
            {
                LiveLink.Start();
            }
        }


        /// <summary>
        /// All three commands share the same rule: there must be at least one occurrence in the
        /// current document besides the anchor, and the item must not belong to the
        /// "AbbreviationDefinition" group.
        /// </summary>
        private bool CanInsertAbbreviation()
        {
            return AnyChildrenFromCurrentDocument && AllowsInsertion;
        }

        private bool CanInsertDescription()
        {
            return AnyChildrenFromCurrentDocument && AllowsInsertion;
        }

        private bool CanInsertDefinition()
        {
            return AnyChildrenFromCurrentDocument && AllowsInsertion;
        }

        private bool AnyChildrenFromCurrentDocument => ChildrenFromCurrentDocumentCountExcludeAnchor > 0;

        /// <summary>
        /// Factory whose parameter order matches the other item factories. It forwards the
        /// arguments to the constructor with the results view model moved to the front.
        /// </summary>
        public static ItemViewModel Create(Result apiResult, IAnalysisContextWordUi context,
            AbbreviationsResultsViewModel resultsViewModel, string caption,
            IData data, IBookmarker bookmarker, MicroEngineGroup category, ILiveLinkService liveLink)
        {
            return new AbbreviationItemViewModel(resultsViewModel, apiResult, context, caption, data, bookmarker, category, liveLink);
        }

        protected override ItemSourceList CreateSourceList()
        {
            return new AbbreviationItemSourceList(this, ApiResult);
        }

        /// <summary>
        /// The comparison is an exact, case-sensitive string match on the group id. Items in the
        /// definition group therefore never enable the insert buttons.
        /// </summary>
        private bool AllowsInsertion => !GroupNameId.Equals("AbbreviationDefinition");

        public string InsertAbbreviationTooltipText => Resources.SwitchToAbbreviationTooltipText;

        public string InsertDescriptionTooltipText => Resources.SwitchToExpandedFormTooltipText;

        public string InsertDefinitionTooltipText => Resources.SwitchToDefinitionTooltipText;

        public string InsertAbbreviationButtonText => Resources.InsertAbbreviatedFormButtonText;

        public string InsertDescriptionButtonText => Resources.InsertExpandedFormButtonText;

        public string InsertDefinitionButtonText => Resources.InsertDefinitionButtonText;
    }
}
