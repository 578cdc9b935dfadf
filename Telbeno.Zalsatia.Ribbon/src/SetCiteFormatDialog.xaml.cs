/*
 * Shows a confirmation window for switching the document's citation format to a given format, and
 * applies the change through VBAMacros when the user continues. The window's message comes from an
 * embedded XML resource. The constructor validates its inputs, loads that resource, puts the
 * target format's title into the message element, and makes the root element the DataContext for
 * bindings. Each button handler records which button was pressed in a shared field before calling
 * Close, so the closing handler can log the matching instrumentation category.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Xml.Linq;
using System.Diagnostics.CodeAnalysis;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Manager;
using System.IO;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Diagnostics.Service;

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// Set cite format dialog
    /// </summary>
    public partial class SetCiteFormatDialog : Window
    {
        /// <summary>
        /// Manifest resource name; it must match the embedded file's full namespace-qualified name,
        /// or GetManifestResourceStream returns null.
        /// </summary>
        private const string Dialogdataxmlname = "Telbeno.Zalsatia.Ribbon.SetCiteFormatDialogData.xml";
        private const string Dialogdataxmlrootelement = "setciteformatdialogdata";
        private const string Dialogmessageelement = "message";
        private const string Toformatplaceholder = "%TO_FORMAT%";

        private Microsoft.Office.Interop.Word.Application m_WordApp;
        private XDocument m_CiteFormatDataDocument;
        private XElement m_CiteFormatDialogData;
        private CitationFormat m_ToCitationFormat;
        private InstrumentationCategory m_InstrumentationCategory;

        public OfficeAppType OfficeAppType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetCiteFormatDialog" /> class.
        /// </summary>
        public SetCiteFormatDialog(Microsoft.Office.Interop.Word.Application wordApp, CitationFormat toCitationFormat)
        {
            // Any failure here, including the invalid-input exceptions thrown below, is only
            // logged, so the window is still created but may lack its DataContext and message
            // text.
            try
            {
                if (wordApp == null || toCitationFormat == null)
                {
                    throw new TelbenoBusinessException("Invalid input parameters.");
                }

                if (!toCitationFormat.HasValue)
                {
                    throw new TelbenoBusinessException("Invalid input parameters.");
                }

                m_WordApp = wordApp;
                m_ToCitationFormat = toCitationFormat;

                InitializeComponent();

                if (LoadDialogDataXml() == false)
                {
                    throw new TelbenoBusinessException("Failed to load dialog.");
                }

                // The title is substituted before the element becomes the DataContext, so bindings
                // read the finished message.
                SetDialogData();

                this.DataContext = m_CiteFormatDialogData;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The native window handle exists only from this point, so the style change cannot run
            // in the constructor.
            this.HideMinimizeAndMaximizeButtons();
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Loads dialog data xml.
        /// </summary>
        /// <returns>True if xml got loaded else false.</returns>
        private bool LoadDialogDataXml()
        {
            try
            {
                // Returns false rather than throwing when the resource or the expected root
                // element is missing; the constructor turns false into an exception that its own
                // catch logs.
                var resourceStream = this.GetType().Assembly.GetManifestResourceStream(Dialogdataxmlname);
                if (resourceStream == null)
                {
                    return false;
                }

                m_CiteFormatDataDocument = XDocument.Load(resourceStream);
                if (m_CiteFormatDataDocument == null)
                {
                    return false;
                }

                m_CiteFormatDialogData = m_CiteFormatDataDocument.Element(Dialogdataxmlrootelement);
                if (m_CiteFormatDialogData == null)
                {
                    return false;
                }
            }
            catch (FileLoadException fileLoadException)
            {
                // Only file-load and file-not-found errors are wrapped here; other errors, such as
                // malformed XML, reach the constructor's catch and are logged.
                throw new TelbenoBusinessException("Failed to load Telbeno.Zalsatia.Ribbon.SetCiteFormatDialogData.xml", fileLoadException);
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                throw new TelbenoBusinessException("File not found Telbeno.Zalsatia.Ribbon.SetCiteFormatDialogData.xml", fileNotFoundException);
            }

            return true;
        }

        /// <summary>
        /// To change dialog data.
        /// </summary>
        private void SetDialogData()
        {
            try
            {
                var xElement = m_CiteFormatDialogData.Element(Dialogmessageelement);
                if (xElement == null)
                {
                    return;
                }

                // Example: a message "Change to %TO_FORMAT%?" with Title "APA" becomes "Change to
                // APA?". Every occurrence is replaced, and only the in-memory document is edited.
                xElement.Value = xElement.Value.Replace(Toformatplaceholder, m_ToCitationFormat.Title);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Handles the continue button click event.
        /// </summary>
        private void ContinueClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Set before Close because Close raises WindowClosing synchronously, and that
                // handler reads this field to pick the logged category.
                m_InstrumentationCategory = InstrumentationCategory.SetCiteFormatDialogContinueClick;
                Close();

                // The change is applied only when a format with a value is held; the window has
                // already closed by this point.
                if (m_ToCitationFormat != null && m_ToCitationFormat.HasValue)
                {
                    var interopAPIs = Minerex.ClientFunctionality.ZalsatiaAPI.Instance;
                    var vBAMacros = new VBAMacros(m_WordApp, interopAPIs);

                    vBAMacros.SetCiteFormat(m_ToCitationFormat.Value);
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Handles the cancel button click event.
        /// </summary>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Recorded before Close for the same reason as in ContinueClick.
                m_InstrumentationCategory = InstrumentationCategory.SetCiteFormatDialogCancelClick;
                Close();
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Window closing.
        /// </summary>
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            try
            {
                var category = string.Empty;

                // Any value other than the two click categories is logged as a close click.
                switch (m_InstrumentationCategory)
                {
                    case InstrumentationCategory.SetCiteFormatDialogContinueClick:
                    case InstrumentationCategory.SetCiteFormatDialogCancelClick:
                        category = m_InstrumentationCategory.ToString();
                        break;
                    default:
                        category = InstrumentationCategory.SetCiteFormatDialogCloseClick.ToString();
                        break;
                }

                // Logs one instrumentation record per close under the SetCiteFormat functionality,
                // with the chosen category and the OfficeAppType property; callers must set that
                // property, because the constructor does not.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.SetCiteFormat.ToString(), category, OfficeAppType.ToString(), null, null, null, null, null));
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }
    }
}
