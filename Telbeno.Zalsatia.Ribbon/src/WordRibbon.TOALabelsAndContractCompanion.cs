/*
 * Supplies Word ribbon callbacks for the TOA button's label and supertip, enablement checks for
 * metadata removal and citation details, and the contract companion pane buttons, plus private
 * helpers for color names, document protection and bookmark scanning. Getter callbacks read the
 * active document, or the window tied to the control's context, and on null input or a caught
 * exception they log and return a fixed default. Click handlers build a fresh helper per click and
 * pass three instance flags by reference, so changes the helper makes persist on this ribbon.
 * Defining CODE_ANALYSIS keeps the SuppressMessage attributes in the compiled output, since that
 * attribute is conditional on this symbol.
 */
#define CODE_ANALYSIS

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.XPath;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.ClientProxy.Helpers;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.Ribbon.RibbonActions;
using Telbeno.Zalsatia.TaskPane;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.WordRake.Integration;
using Telbeno.Zalsatia.ContractCompanion;
using Microsoft.Win32;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Core;
using Telbeno.Zalsatia.TaskPaneManager;
using Telbeno.Zalsatia.Diagnostics.Service;
using Command = Microsoft.Office.Interop.Word.Command;
using Window = Microsoft.Office.Interop.Word.Window;

namespace Telbeno.Zalsatia.Ribbon
{
    public partial class WordRibbon : AbstractRibbon, Microsoft.Office.Core.IRibbonExtensibility, Telbeno.Zalsatia.Common.IRibbon, System.IDisposable
    {
        /// <summary>
        /// Static, so one value is shared by every WordRibbon instance in the add-in rather than
        /// kept per ribbon.
        /// </summary>
        private static bool _isLastDocumentCloseEvent = false;
        /// <summary>
        /// Static and readonly, so this key text is fixed for the process and shared by all
        /// instances.
        /// </summary>
        private static readonly string __TOA_PREFERENCE = "_TOA_PREFERENCE";

        #region TOA

        #region Methods

        /// <summary>
        /// Returns the update supertip only when a window is found for the control's context and
        /// that window reports an existing TOA; every other path, including a null control or
        /// context, no matching window, or a caught service or system exception, returns the insert
        /// supertip.
        /// </summary>
        public string GetTOASuperTip(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            if (ctrl == null || ctrl.Context == null)
            {
                return CommonFunctions.GetFromResource("InsertTOASuperTip");
            }

            try
            {
                // The window is looked up from ctrl.Context, the window hosting the ribbon
                // control, rather than from the application's active document.
                var manager = AbstractRibbon.Manager as Telbeno.Zalsatia.Client.OfficeWindowManager;
                IOfficeWindow office = manager.HaveOfficeWindow(ctrl.Context);
                if (office != null)
                {
                    if (office.DoesTOAExist)
                    {
                        return CommonFunctions.GetFromResource("UpdateTOASuperTip");
                    }
                    return CommonFunctions.GetFromResource("InsertTOASuperTip");
                }
            }
            catch (TelbenoServiceException ex)
            {
                AddInTrace.WriteError("Exception on GetTOASuperTip: " + ex);
                return CommonFunctions.GetFromResource("InsertTOASuperTip");
            }
            catch (System.SystemException ex)
            {
                AddInTrace.WriteError("Exception on GetTOASuperTip: " + ex);
                return CommonFunctions.GetFromResource("InsertTOASuperTip");
            }
            // Reached when HaveOfficeWindow returns null, so an unknown context shows the insert
            // tip.
            return CommonFunctions.GetFromResource("InsertTOASuperTip");
        }
        #endregion

        #region "Get TOA Label"
        /// <summary>
        /// Unlike the supertip, the label text is a literal and not a resource lookup, and the TOA
        /// check runs against m_WordApp.ActiveDocument instead of the control's window.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public string GetTOALabel(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            string toaLabel = string.Empty;

            try
            {
                if (ctrl == null || ctrl.Context == null)
                {
                    // A null control or context yields an empty label, while a thrown exception
                    // yields "Prepare TOA", so the two failure paths show different text.
                    return toaLabel;
                }
                var activeDoc = m_WordApp.ActiveDocument;
                // A new WordControl is built on every call and asked about the same document it
                // wraps, so nothing is cached between ribbon refreshes.
                if (new WordControl(activeDoc).TOAExists(activeDoc))
                {
                    toaLabel = "Update TOA";
                }
                else
                {
                    toaLabel = "Prepare TOA";
                }
                return toaLabel;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // Any failure, such as no active document, falls back to the insert wording so the
                // button stays usable.
                return "Prepare TOA";
            }



        }

        #endregion



        #endregion
       
        #region Remove Metadata

        /// <summary>
        /// The command is disabled while any of the CCF, CQ or TOA views is visible on the active
        /// document's wrapper, and enabled otherwise.
        /// </summary>
        public bool GetRemoveCitationMetadataEnabled(IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null || ctrl.Context == null)
                {
                    return false;
                }
                // When m_WordApp is null or no wrapper exists for the active document, the checks
                // are skipped and the method returns true, so the button stays enabled by default.
                if ((m_WordApp == null) == false)
                {
                    DocumentWrapper aDoc = AddinContext.GetDocumentWrapper(m_WordApp.ActiveDocument);
                    if ((aDoc == null) == false)
                    {
                        if (aDoc.CCFVisible || aDoc.CQVisible || aDoc.TOAVisible)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // Unlike the missing-wrapper path, an exception disables the button.
                return false;
            }
        }
        #endregion

        #region See Cite
        /// <summary>
        /// Enablement is delegated entirely to VBAMacros.CitationDetailsEnabled, built fresh on
        /// each call with the Word application and _zalsatiaApi; a null control or context, or any
        /// exception, disables the button.
        /// </summary>
        public bool SeeCiteGetEnabled(IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null || ctrl.Context == null)
                {
                    return false;
                }
                var vbaMacros = new VBAMacros(m_WordApp, _zalsatiaApi);
                return vbaMacros.CitationDetailsEnabled();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Turns a Word color into a System.Drawing color name; returns null on any parse or format
        /// failure.
        /// </summary>
        private static string ConvertColorFormatToString(WdColor docColor)
        {
            try
            {
                // WdColor values are stored as 0x00BBGGRR, so the hex text reads blue first and
                // red last, e.g. 0x00FF8000 gives blue=FF, green=80, red=00 here. The substrings
                // assume the "X" format yields exactly eight digits; a value outside that length
                // throws and falls through to the catch, which returns null.
                string s = docColor.ToString("X");
                string redValue = s.Substring(6, 2);
                string greenValue = s.Substring(4, 2);
                string blueValue = s.Substring(2, 2);

                int red = int.Parse(redValue, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture);
                int green = int.Parse(greenValue, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture);
                int blue = int.Parse(blueValue, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture);

                // FromArgb with three arguments sets alpha to 255; such a color is not a named
                // color, so Name gives its ARGB hex text, e.g. the 0x00FF8000 example becomes
                // FromArgb(0, 128, 255) and the name "ff0080ff".
                System.Drawing.Color color = System.Drawing.Color.FromArgb(red, green, blue);

                return color.Name;
            }
            catch (Exception e)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(e);
                return null;
            }
        }

        #region Protected documents handling
        /// <summary>
        /// Returns true when the document has no protection and rights-management permission is
        /// off; returns false when either is set; returns true on any exception, including a null
        /// doc, which throws NullReferenceException on the first property read.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]  // This is better than crashing the process.
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        private static bool CheckDocumentPermission(Document doc)
        {
            try
            {
                AddInTrace.WriteInfo("Enterning check document permission");
                // Both conditions must hold, so a document with no protection but permission
                // enabled, or with edit protection alone, falls through to false.
                if (doc.ProtectionType == WdProtectionType.wdNoProtection && doc.Permission.Enabled == false)
                {
                    return true;
                }
            }
            catch (NullReferenceException nullException)
            {
                AddInTrace.WriteException(nullException);
                return true;
            }
            catch (COMException comException)
            {
                AddInTrace.WriteException(comException);
                return true;
            }
            catch (NotImplementedException notImplementedException)
            {
                AddInTrace.WriteException(notImplementedException);
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return true;
            }
            finally
            {
                // Runs on every path, including the early returns inside try and catch, so each
                // call logs this completion line.
                AddInTrace.WriteInfo("completed actual check document permission");
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Check direct managed citations
        /// </summary>
        /// <returns></returns>
        private bool HasManagedCites()
        {
            // Scans every bookmark of the active document and returns true on the first whose name
            // contains the marker; the match is case-sensitive and anywhere in the name, and a
            // document with no bookmarks, or an exception such as no active document, returns
            // false.
            try
            {
                foreach (Bookmark bookmark in m_WordApp.ActiveDocument.Bookmarks)
                {
                    if (bookmark.Name.Contains("CITRUS_BOOKMARK"))
                        return true;
                }
                return false;
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
                return false;
            }
        }

        #region(ContractCompanion)
        /// <summary>
        /// Show/Hide Common Function Pane
        /// </summary>
        /// <param name="ctrl"></param>
        public void ShowCommonClick(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            // Each contract companion handler creates a new ContractCompanionActions per click, so
            // no state lives in that object between clicks; the three flags are passed by ref so
            // the action can update them on this ribbon instance, and WordCtrlClickHyperlinkToOpen
            // is passed by value as the current setting.
            ContractCompanionActions contractCompanionActions = new ContractCompanionActions(m_ribbon, m_WordApp);
            contractCompanionActions.ShowCommonClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Show/Hide Key Definitions Pane
        /// </summary>
        /// <param name="ctrl"></param>
        public void ShowDefinitionsListClick(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            ContractCompanionActions contractCompanionActions = new ContractCompanionActions(m_ribbon, m_WordApp);
            contractCompanionActions.ShowDefinitionsListClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Show/Hide Term Risks Pane
        /// </summary>
        /// <param name="ctrl"></param>
        public void ShowTermRisksClick(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            ContractCompanionActions contractCompanionActions = new ContractCompanionActions(m_ribbon, m_WordApp);
            contractCompanionActions.ShowTermRisksClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Show/hide summary pane
        /// </summary>
        /// <param name="ctrl"></param>
        public void ShowSummaryClick(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            ContractCompanionActions contractCompanionActions = new ContractCompanionActions(m_ribbon, m_WordApp);
            contractCompanionActions.ShowSummaryClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Show/hide specifics pane
        /// </summary>
        /// <param name="ctrl"></param>
        public void ShowSpecificsClick(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            ContractCompanionActions contractCompanionActions = new ContractCompanionActions(m_ribbon, m_WordApp);
            contractCompanionActions.ShowSpecificsClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Show/Hide Inconsistent Phrases Pane
        /// </summary>
        /// <param name="ctrl"></param>
        public void ShowInconsistentPhrasesClick(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            ContractCompanionActions contractCompanionActions = new ContractCompanionActions(m_ribbon, m_WordApp);
            contractCompanionActions.ShowInconsistentPhrasesClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Show/Hide References Pane
        /// </summary>
        /// <param name="ctrl"></param>
        public void ShowReferencesClick(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            ContractCompanionActions contractCompanionActions = new ContractCompanionActions(m_ribbon, m_WordApp);
            contractCompanionActions.ShowReferencesClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Show/Hide Editing Mistakes Pane
        /// </summary>
        /// <param name="ctrl"></param>
        public void ShowEditingMistakesClick(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            ContractCompanionActions contractCompanionActions = new ContractCompanionActions(m_ribbon, m_WordApp);
            contractCompanionActions.ShowEditingMistakesClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Show/Hide Inconsistent Numbering Pane
        /// </summary>
        /// <param name="ctrl"></param>
        public void ShowInconsistentNumberingClick(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            ContractCompanionActions contractCompanionActions = new ContractCompanionActions(m_ribbon, m_WordApp);
            contractCompanionActions.ShowInconsistentNumberingClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Bookmark or Unbookmark Incomplete Items
        /// </summary>
        /// <param name="ctrl"></param>
        public void MarkIncompleteClick(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            ContractCompanionActions contractCompanionActions = new ContractCompanionActions(m_ribbon, m_WordApp);
            contractCompanionActions.MarkIncompleteClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Show Items Marked Incomplete
        /// </summary>
        /// <param name="ctrl"></param>
        public void ShowIncompleteItemsClick(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            ContractCompanionActions contractCompanionActions = new ContractCompanionActions(m_ribbon, m_WordApp);
            contractCompanionActions.ShowIncompleteItemsClick(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }

        /// <summary>
        /// Show/Hide Active Drafting Pane
        /// </summary>
        /// <param name="ctrl"></param>
        public void ShowActiveDraftingClick(Microsoft.Office.Core.IRibbonControl ctrl, bool isPressed)
        {
            // Same pattern as the other pane handlers, but this button also forwards isPressed,
            // the toggle state Office passes to the callback.
            ContractCompanionActions contractCompanionActions = new ContractCompanionActions(m_ribbon, m_WordApp);
            contractCompanionActions.ShowActiveDraftingClick(ctrl, isPressed, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }
        #endregion

        /// <summary>
        /// Uses the same by-ref flag handoff as the pane handlers, through a fresh SwitchPanes
        /// instance, and returns that helper's result unchanged.
        /// </summary>
        private bool SwitchPanesBetweenOldAndNew(Microsoft.Office.Core.IRibbonControl ctrl)
        {
            SwitchPanes switchPanes = new SwitchPanes(m_ribbon, m_WordApp);
            return switchPanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged);
        }
    }
}
