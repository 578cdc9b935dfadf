/*
 * Turns the search configuration into ribbon markup and handles the clicks on the buttons it
 * creates. ReadDropDownItemsFromConfig edits the ribbon XML in place. It fills the dwnSearch
 * drop-down and each context menu with one entry per titled search-option, and builds button ids
 * as btnSubMenuSearch, then a token from the option's Page, then the context-menu suffix.
 * OnMenuSearchClick reverses that id, finds the matching search-option in the configuration again,
 * stores its Page on the Office window as SelectedItem and starts the search. Errors during a
 * click go to a message box or, while a progress bar shows, to
 * ProgressBarStatus.ProgressMessageText, which the finally block shows and then clears.
 */
using Telbeno.Zalsatia.Manager;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Gadgets;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Microsoft.Office.Core;

namespace Telbeno.Zalsatia.Ribbon
{
    public abstract partial class AbstractRibbon : IDisposable
    {
        #region Event Handlers

        #region dropDown Control

        /// <summary>
        /// Runs the search chosen from the context menu.
        /// </summary>
        /// <param name="ctrl">Represents office ribbon control</param>
        public virtual void OnMenuSearchClick(IRibbonControl ctrl)
        {
            // Declared outside the try so the finally block can restore the normal cursor on
            // whatever window was found, even after an exception.
            IOfficeWindow researcher = null;
            try
            {
                object context = ctrl.Context;
                string selectedItem = null;
                // A null context skips the whole body, so no search, logging or message follows.
                if(context != null)
                {
                    researcher = Manager.GetOfficeWindow(context, true);

                    if (researcher != null)
                    {
                        // EmptyText only warns and does not return, so the method goes on and
                        // searches with the empty selection.
                        if (string.IsNullOrEmpty(researcher.SelectedText))
                        {
                            EmptyText(ctrl.Id);
                        }

                        // The selection becomes the search text before the option is resolved, so
                        // it is set even if the lookup below ends the method early.
                        researcher.SearchText = researcher.SelectedText;
                        // The first 16 characters of the id are the prefix btnSubMenuSearch added
                        // by ReadDropDownItemsFromConfig, and GetMenuButtonId then drops the
                        // context-menu suffix. For example, btnSubMenuSearchtelbenoText becomes
                        // telbenoText and then telbeno.
                        string searchOption = GetMenuButtonId(ctrl.Id.Substring(16));

                        // Read the config file
                        XDocument ribbonDoc = TelbenoVcmConfiguration.Current.LoadConfigFile();
                        // Without a search-options element both lookups are skipped and
                        // SelectedItem keeps the value the window already held.
                        var searchoption = ribbonDoc.Descendants("search-options").FirstOrDefault();
                        if (searchoption != null)
                        {
                            // Drops the first six characters of each title, removes spaces,
                            // lower-cases the rest and tests whether it contains the option token,
                            // yielding that option's Page. The query is deferred and runs again at
                            // each FirstOrDefault or First call below. A title shorter than six
                            // characters throws at that point and ends in the general catch.
                            IEnumerable<string> telbenoSearchHasBeenClicked = ribbonDoc.Descendants("search-option").Select(searchItem => new { searchItem, token = searchItem.Attribute("title").Value.Substring(6).Replace(" ", "").ToLower(CultureInfo.CurrentCulture) }).Where(a => a.token.Contains(searchOption.ToLower(CultureInfo.CurrentCulture))).Select(a => a.searchItem.Attribute("Page").Value);

                            if (telbenoSearchHasBeenClicked.FirstOrDefault() == null)
                            {
                                // Fallback when no title matches: compares the token with the Page
                                // value after every dash and every digit 2 is removed. For
                                // example, Page 2-telbeno gives telbeno, which equals the token
                                // taken from btnSubMenuSearchtelbenoText.
                                telbenoSearchHasBeenClicked = ribbonDoc.Descendants("search-option").Select(searchItem => new { searchItem, token = searchItem.Attribute("Page").Value.Replace("-", "").Replace("2", "").ToLower(CultureInfo.CurrentCulture) }).Where(a => a.token.Equals(searchOption.ToLower(CultureInfo.CurrentCulture))).Select(a => a.searchItem.Attribute("Page").Value);
                            }

                            // The practice-advice option ignores both query results and gets the
                            // fixed item PracticeAdvisor, whether or not anything matched.
                            if (!searchOption.Equals("lexispracticeadvice", StringComparison.CurrentCultureIgnoreCase))
                            {
                                if (telbenoSearchHasBeenClicked.FirstOrDefault() == null)
                                {

                                    // No matching option: warn and return. The finally block still
                                    // runs and restores the cursor.
                                    MessageBox.Show(CommonFunctions.GetFromResource("SearchUnavailableTextMsg"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
                                    return;
                                }
                                // The plain telbeno option is fixed to "2-telbeno" instead of
                                // the matched Page value. Containment matching on "telbeno" can
                                // hit more than one title, so First() would not reliably pick the
                                // intended one.
                                if (!searchOption.Equals("telbeno", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    // Any other option takes the Page value of the first matching
                                    // search-option, which evaluates the deferred query once more.
                                    researcher.SelectedItem = telbenoSearchHasBeenClicked.First();
                                }
                                else
                                {
                                    researcher.SelectedItem = "2-telbeno";
                                }
                            }
                            else if (searchOption.Equals("lexispracticeadvice", StringComparison.CurrentCultureIgnoreCase))
                            {
                                researcher.SelectedItem = "PracticeAdvisor";
                            }
                        }
                        // Read back from the window so the log records the value actually stored.
                        // That includes a value left from an earlier search when no branch above
                        // assigned one.
                        selectedItem = researcher.SelectedItem;
                    }

                    // Logging and the search run only when ValidateAndOpenForms returns true. On
                    // false the method ends with nothing but the finally block.
                    if (Facade.ValidateAndOpenForms())
                    {
                        RibbonHelper.InstrumentSearchLog(selectedItem, InstrumentationCategory.SearchTabPane.ToString(),
                            CurAppType.ToString());
                        if (researcher != null)
                        {
                            // The wait cursor is set just before ExecuteSearch and reset in
                            // finally, whether the search succeeds or throws.
                            researcher.ShowWaitCursor();
                        }
                        RibbonHelper.ExecuteSearch(researcher);
                    }
                }
            }
            catch (TelbenoServiceException ex)
            {
                // While a progress bar is showing, no message box opens here. The message is
                // stored instead, and the finally block shows it through DialogService.
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show(ex.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK,
                                     MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = ex.Message;
                }
                // All three handlers log the same way: a trace entry, an error record and a log
                // entry whose last field joins the message and the session id with pipe
                // separators.
                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ZalsatiaException.ToString(), ex.Message, ex.StackTrace, CurApp.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.InstrumentError.ToString(), InstrumentationCategory.ManagerException.ToString(),CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId + "||"));

            }
            catch (FileNotFoundException ex)
            {
                if (!ProgressBarStatus.IsShowing)
                {
                    // This box shows a generic resource text rather than ex.Message. The exception
                    // text reaches only the progress-bar path and the logs.
                    MessageBox.Show(CommonFunctions.GetFromResource("SearchError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK,
                                     MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = ex.Message;
                }
                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ZalsatiaException.ToString(), ex.Message, ex.StackTrace, CurApp.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.InstrumentError.ToString(), InstrumentationCategory.ManagerException.ToString(),CurAppType.ToString(),
                 null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId + "||"));

            }

            catch (Exception ex)
            {
                // Any other exception, including a failure inside the deferred lookups, gets the
                // same handling as a missing file.
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("SearchError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK,
                        MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = ex.Message;
                }
                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ZalsatiaException.ToString(), ex.Message, ex.StackTrace, CurApp.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.InstrumentError.ToString(), InstrumentationCategory.ManagerException.ToString(),CurAppType.ToString(),
                    null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId + "||"));

            }


            finally
            {
                // Reset here so that early returns and exceptions all leave the window with a
                // normal cursor.
                if (researcher != null)
                {
                    researcher.ShowNormalCursor();
                }
                // Shows a message queued by a catch block while the progress bar was up. Text made
                // only of whitespace is not shown. Clearing it afterwards keeps the message from
                // appearing again after the next click.
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                ProgressBarStatus.ProgressMessageText = string.Empty;
            }
        }

        /// <summary>
        /// Performances the log.
        /// </summary>
        /// <param name="researcher">The researcher.</param>
        protected void PerformanceLog(IOfficeWindow researcher)
        {
            // Passes the window straight to PerformanceLogMethods.
            PerformanceLogMethods.PerformanceLog(researcher);
        }

        /// <summary>
        /// This removes the first matching context suffix from the id, and the order of the checks
        /// matters. "TextTable" and "ReadOnlyMailText" must be tested before "Text", or only "Text"
        /// would be removed and "Table" or "ReadOnlyMail" would be left behind. For example,
        /// "TelbenoTextTable" becomes "Telbeno".
        /// </summary>
        private static string GetMenuButtonId(string str)
        {
            try
            {
                // Only the first suffix that matches is removed, and Replace removes every
                // occurrence of it. List is tested first, so an id holding both List and Text
                // loses only List.
                if (str.Contains("List"))
                {
                    str = str.Replace("List", "");
                }
                else if (str.Contains("TextTable"))
                {
                    str = str.Replace("TextTable", "");
                }
                else if (str.Contains("ReadOnlyMailText"))
                {
                    str = str.Replace("ReadOnlyMailText", "");
                }
                else if (str.Contains("Text"))
                {
                    str = str.Replace("Text", "");
                }
                else if (str.Contains("Heading"))
                {
                    str = str.Replace("Heading", "");
                }
                else if (str.Contains("Endnote"))
                {
                    str = str.Replace("Endnote", "");
                }
                else if (str.Contains("Footnote"))
                {
                    str = str.Replace("Footnote", "");
                }
                else if (str.Contains("Hyperlink"))
                {
                    str = str.Replace("Hyperlink", "");
                }
                else if (str.Contains("Comment"))
                {
                    str = str.Replace("Comment", "");
                }
                return str;


            }
            catch (Exception ex)
            {
                // A failure, such as a null input, is traced and null goes back to the caller.
                // There, lower-casing the null token throws inside the lookup and lands in its
                // general catch.
                AddInTrace.WriteException(ex);
                return null;
            }

        }

        /// <summary>
        /// No selected text
        /// </summary>
        /// <param name="controlId"></param>
        private static void EmptyText(string controlId)
        {
            try
            {
                // The checks are separate ifs, not else-ifs, so an id holding several markers
                // shows one warning per marker, and an id holding none shows nothing.
                // btnSubMenuSearchAll matches ids built from a Page that is empty after its first
                // character.
                if (controlId.Contains("btnSubMenuSearchAll"))
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("SearchAllTextMsg"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
                }

                if (controlId.Contains("btnSubMenuSearchTelbeno"))
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("SearchTelbenoTextMsg"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
                }

                if (controlId.Contains("btnSubMenuSearchMyFirm"))
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("SearchMyFirmTextMsg"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
                }

                if (controlId.Contains("btnSubMenuSearchMyComputer"))
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("SearchMyComputerTextMsg"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
                }

                if (controlId.Contains("btnSubMenuSearchWeb"))
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("SearchWebTextMsg"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
                }
            }
            catch (Exception ex)
            {
                // Errors while warning are only traced, so they never stop the search that called
                // this method.
                AddInTrace.WriteException(ex);
            }
        }


        /// <summary>
        /// Reads the drop down items from config.
        /// </summary>
        /// <param name="ribbonDoc">The ribbon document.</param>
        /// <param name="ribbonNamespace">The Ribbon namespace.</param>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public void ReadDropDownItemsFromConfig(XDocument ribbonDoc, string ribbonNamespace)
        {
            try
            {
                // A null document leaves both the ribbon markup and IsActiveMattersEnabled
                // unchanged.
                if(ribbonDoc == null)
                {
                    return;
                }
                XContainer xCustomUi = ribbonDoc;
                // Element names must carry the ribbon namespace, or Descendants and Elements below
                // would find nothing.
                var dropDown = XName.Get("dropDown", ribbonNamespace);
                var item = XName.Get("item", ribbonNamespace);
                var contextMenu = XName.Get("contextMenu", ribbonNamespace);
                var menu = XName.Get("menu", ribbonNamespace);
                var menuButton = XName.Get("button", ribbonNamespace);
                // The search options come from the configuration file, while ribbonDoc is only the
                // markup being edited.
                var docZalsatia = TelbenoVcmConfiguration.Current.LoadConfigFile();
                string searchUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("activemattersurl");
                Uri activeMatters;
                // IsActiveMattersEnabled is only ever set to true here, when activemattersurl
                // parses as an absolute URI. Otherwise it keeps its previous value.
                if (!string.IsNullOrEmpty(searchUrl) && Uri.TryCreate(searchUrl, UriKind.Absolute, out activeMatters))
                {
                    IsActiveMattersEnabled = true;
                }

                // Menus are rebuilt only for the Telbeno adaptation. Other adaptations leave the
                // markup as passed in.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Telbeno))
                {
                    if (docZalsatia.Descendants("search-options").FirstOrDefault() != null)
                    {
                        List<XElement> xlexis = docZalsatia.Descendants("search-option").ToList();
                        // Only the dropDown whose id is dwnSearch is rebuilt.
                        XElement xDropDown = (from ele in xCustomUi.Descendants(dropDown) where ele.Attribute("id").Value == "dwnSearch" select ele).FirstOrDefault();

                        //Remove existing menu items
                        if (xDropDown != null) xDropDown.Elements(item).Remove();
                        // Old drop-down items and each context menu's buttons are removed before
                        // adding, so a repeat call replaces entries instead of duplicating them.
                        // Context menus are cleared only when dwnSearch exists.
                        if (xDropDown != null)
                        {
                            int itemCount = 0;
                            // Materialized once so the same context menus are used for clearing
                            // and for each option's buttons below.
                            List<XElement> xcmenu = xCustomUi.Descendants(contextMenu).ToList();

                            foreach (XElement xcm in xcmenu)
                            {
                                // Only the first menu inside each context menu is cleared, and
                                // only that menu is filled later.
                                XElement xmenu = xcm.Descendants(menu).FirstOrDefault();

                                if (xmenu != null) xmenu.Elements(menuButton).Remove();
                            }

                            foreach (var listItem in xlexis)
                            {
                                // Options without a non-blank title get neither a drop-down item
                                // nor menu buttons, and they do not count toward itemCount.
                                if (listItem.Attribute("title") != null && !string.IsNullOrWhiteSpace(listItem.Attribute("title").Value))
                                {
                                    XAttribute practiadv = listItem.Attribute("practiceAdvisorVisibility");
                                    itemCount++;
                                    // The first titled option becomes DefaultText, the default
                                    // drop-down entry.
                                    if (itemCount == 1) DefaultText = "id_" + listItem.Attribute("Page").Value;
                                    XElement newItem = new XElement(item,
                                                         new XAttribute("id", "id_" + listItem.Attribute("Page").Value),
                                                         new XAttribute("label", listItem.Attribute("title").Value)
                                        );
                                    xDropDown.Add(newItem);

                                    foreach (XElement xcm in xcmenu)
                                    {
                                        XElement xmenu = xcm.Descendants(menu).FirstOrDefault();
                                        // Dropping the first 11 characters of idMso keeps the
                                        // context-menu suffix that GetMenuButtonId later strips.
                                        // For example, ContextMenuText gives Text.
                                        string menuButtonId = xcm.Attribute("idMso").Value.Substring(11);
                                        // The Page minus its first character, with dashes removed,
                                        // forms the middle of the id. Page 2-telbeno with suffix
                                        // Text gives btnSubMenuSearchtelbenoText, and a
                                        // one-character Page gives btnSubMenuSearchAllText.
                                        string searchOptionId = listItem.Attribute("Page").Value.Substring(1);
                                        if(string.IsNullOrEmpty(searchOptionId))
                                        {
                                            searchOptionId = "All";
                                        }
                                        searchOptionId = "btnSubMenuSearch" + searchOptionId.Replace("-",string.Empty) + menuButtonId;
                                        string subMenuSearchName = listItem.Attribute("title").Value;
                                        XElement xmenuButton = null;

                                        // The getVisible callback comes from the first rule that
                                        // holds: a title containing Work folders, then My Computer
                                        // (both case-insensitive), then any
                                        // practiceAdvisorVisibility attribute whatever its value.
                                        // Other options get no getVisible. Every button routes
                                        // clicks to OnMenuSearchClick.
                                        if (subMenuSearchName.Contains("Work folders", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            xmenuButton = new XElement(menuButton,
                                                        new XAttribute("id", searchOptionId),
                                                        new XAttribute("label", subMenuSearchName),
                                                        new XAttribute("onAction", "OnMenuSearchClick"),
                                                        new XAttribute("getVisible", "GetWorkFoldersVisibility")
                                                        );
                                        }
                                        else if (subMenuSearchName.Contains("My Computer", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            xmenuButton = new XElement(menuButton,
                                                        new XAttribute("id", searchOptionId),
                                                        new XAttribute("label", subMenuSearchName),
                                                        new XAttribute("onAction", "OnMenuSearchClick"),
                                                        new XAttribute("getVisible", "GetMyComputerVisibility")
                                                        );
                                        }
                                        else if (practiadv != null)
                                        {
                                            xmenuButton = new XElement(menuButton,
                                                        new XAttribute("id", searchOptionId),
                                                        new XAttribute("label", subMenuSearchName),
                                                        new XAttribute("onAction", "OnMenuSearchClick"),
                                                        new XAttribute("getVisible", "LPASearchMenuGetVisible")
                                                        );
                                        }
                                        else
                                        {
                                            xmenuButton = new XElement(menuButton,
                                                        new XAttribute("id", searchOptionId),
                                                        new XAttribute("label", subMenuSearchName),
                                                        new XAttribute("onAction", "OnMenuSearchClick")
                                                        );
                                        }
                                        // A context menu without a menu element gets no button,
                                        // but the option still appears in the drop-down.
                                        if (xmenu != null) xmenu.Add(xmenuButton);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch(TelbenoServiceException ex)
            {
                // Only service and I/O exceptions are handled here. A service error is shown to
                // the user, while an I/O error is only traced.
                MessageBox.Show(ex.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK,
                                  MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }
            catch (IOException ex)
            {


                AddInTrace.WriteException(ex);

            }

        }

        /// <summary>
        /// On SharePoint Button Click
        /// </summary>
        /// <param name="ctrl">The control.</param>
        public void OnSharePointButtonClick(IRibbonControl ctrl)
        {
            IOfficeWindow researcher = null;

            try
            {
                if(ctrl == null)
                {
                    return;
                }
                researcher = Manager.GetOfficeWindow(ctrl.Context);

                if (researcher == null) return;
                // IsProcessing acts as a reentry guard, so a click that arrives while an earlier
                // one is still running is ignored.
                if (researcher.IsProcessing) return;

                researcher.IsProcessing = true;
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.SharePointSite.ToString(), null, CurAppType.ToString(), null, null, null, null, null));
                AddInTrace.WriteInfo("Active matters is clicked");
                // The flag is set before this call and cleared after it. If the call throws an
                // ArgumentNullException, the handler below clears the flag instead.
                researcher.Notifier.ShowSharepointSite();
                researcher.IsProcessing = false;
            }
            catch (ArgumentNullException ex)
            {
                // researcher is still null when the exception is raised before a window is found.
                if (researcher != null)
                {
                    researcher.IsProcessing = false;
                }
                MessageBox.Show(CommonFunctions.GetFromResource("ActiveMattersError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK,
                                  MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(ex);
            }

        }

        #endregion


        #endregion
    }
}
