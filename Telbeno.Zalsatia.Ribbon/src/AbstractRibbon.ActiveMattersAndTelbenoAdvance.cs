/*
 * Supplies Office ribbon callbacks for the active-matters control and for two buttons that open
 * configured web pages in the default browser. The state callbacks return a selected index, an
 * enabled flag and a visibility flag. Each of them falls back to 0 or false when the ribbon
 * context is missing or an exception is caught. The click handlers go on only when
 * Facade.ValidateAndOpenForms returns true, then log an instrumentation event tagged with the
 * current application type and launch the URL.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Microsoft.Office.Core;

namespace Telbeno.Zalsatia.Ribbon
{
    public abstract partial class AbstractRibbon : IDisposable
    {
        #region COMVisibleMethods

        public int GetSelectedItemIndex(IRibbonControl ribbonUI)
        {
            // With no context there is no window to query, so index 0 is returned without calling
            // Manager.
            object context = ribbonUI.Context;

            if (context == null)
                return 0;

            try
            {
                int result = 0;

                // HaveOfficeWindow may return null for this context, in which case the index stays
                // 0.
                IOfficeWindow window = Manager.HaveOfficeWindow(context);

                if (window != null)
                    result = window.SelectedItemIndex;

                return result;
            }
            catch (NullReferenceException ex)
            {
                // Only trace into log because we know sometimes this exception occurs.
                AddInTrace.WriteException(ex);
            }

            // Reached only after a caught NullReferenceException, so callers get 0, the same as
            // for a null context.
            return 0;
        }

        public Boolean GetActiveMattersEnabled(IRibbonControl ctrl)
        {
            try
            {
                // Returns false while WordRibbon reports the last document closing, before the
                // context is read.
                if (WordRibbon.IsLastDocumentCloseEvent || ctrl == null) //Check if its last closing event
                    return false;

                // Unlike visibility, enablement also needs a non-null context, so the control can
                // be visible yet disabled.
                return ctrl.Context != null && IsActiveMattersEnabled;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
                return false;
            }
        }

        public Boolean GetActiveMattersVisible(IRibbonControl ctrl)
        {
            try
            {
                // Any exception here is logged and the control is hidden.
                return ctrl != null && IsActiveMattersEnabled;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
                return false;
            }
        }

        public void OnTelbenoAdvanceClick(IRibbonControl ctrl)
        {
            //Open TelbenoAdvance New Tab page Url in default Browser
            string url;
            if (Facade.ValidateAndOpenForms())
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TelbenoAdvanceClickFromIntelligenceGadget.ToString(), null, CurAppType.ToString(), null,
                                                                                                    null, null, null, null));
                // The configured research home page is the default target.
                url = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ResearchBrowserHomePage");
                // When a SAML auth file is found, the URL is rewritten with returnToGadget set to
                // true; otherwise it opens unchanged.
                if (CommonFunctions.IsSamlAuthFileFound == true)
                {
                    bool returnToGadget = true;
                    url = CommonFunctions.GetSAMLTelbenoAdvanceUrl(new Uri(url), false, returnToGadget);
                }
                System.Diagnostics.Process.Start(url);
            }
        }

        public Bitmap GetTelbenoAdvanceImage(IRibbonControl ctrl)
        {
            var bitmapImage = (Bitmap)Resources.ResourceManager.GetObject("IconLA");
            // High-contrast mode swaps in a separate resource image.
            if (SystemInformation.HighContrast == true)
            {
                bitmapImage = (Bitmap)Resources.ResourceManager.GetObject("HighContrast_LNLogo");
            }
            return bitmapImage;
        }

        public void OnAsktheExpertClick(IRibbonControl ctrl)
        {
            // Same gate and logging as the advance click, but no SAML rewrite is applied to this
            // URL.
            if (Facade.ValidateAndOpenForms())
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.AsktheExpertClickFromIntelligenceGadget.ToString(), null, CurAppType.ToString(), null,
                                                                                                    null, null, null, null));
                //Open Ask the Expert Page Url in default Browser
                System.Diagnostics.Process.Start(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("AskTheExpertUrl"));
            }
        }
        #endregion
    }
}
