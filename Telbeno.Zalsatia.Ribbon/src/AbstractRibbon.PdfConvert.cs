/*
 * Lets the user pick a PDF, copies it into a temporary folder, writes a filelist.txt manifest
 * naming the copy, and hands the manifest path to StartPDF on a thread-pool thread.
 * OnPdfConvertClick drives the flow. It validates the open forms and only logs for OneNote. It
 * then checks that the converter is installed, activates it, and calls CopyFileToTempGetNewPath,
 * CreateTxtFile and ShowPdfDialog in that order, because the worker receives only the manifest
 * path and the manifest must already exist. The IsProcessing flag on the Office window stops a
 * second run from starting while one is set up, and the handler resets it to false on its return
 * paths. Errors are traced and instrumented, then shown in a message box or stored in
 * ProgressBarStatus.ProgressMessageText, which the finally block shows and then clears.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Microsoft.Office.Core;

namespace Telbeno.Zalsatia.Ribbon
{
    public abstract partial class AbstractRibbon : IDisposable
    {
        #region -- Public Event Handlers  --

        /// <summary>
        /// On Click of Convert to PDF button Ribbon Menu item
        /// </summary>
        /// <param name="ctrl">IRibbonControl</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public void OnPdfConvertClick(IRibbonControl ctrl)
        {
            // Declared outside the try so every catch can reset IsProcessing. It stays null for
            // OneNote and when no window matches the control's context.
            IOfficeWindow inst = null;
            try
            {
                // When validation fails the handler returns at once, but the finally block still
                // runs, so any pending progress message is shown and cleared.
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }

                // For OneNote only an instrumentation entry is written; no dialog, copy or
                // conversion takes place.
                if (this.CurAppType == OfficeAppType.OneNote)
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.AddIn.ToString(), null, this.CurAppType.ToString(), null, null, null, null, null));
                }
                else
                {
                    InstrumentationHelper.SetPerformanceParameters();
                    // The window found for the ribbon context supplies the IsProcessing flag that
                    // gates the run below.
                    inst = Manager.GetOfficeWindow(ctrl.Context);
                    // A run starts either when the control with Id "btnPDF" fires with no context,
                    // or when a window was found that is not already processing. A click on a busy
                    // window falls through and does nothing.
                    if ((ctrl.Context == null && ctrl.Id == "btnPDF") || (inst != null && !inst.IsProcessing))
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PDFConversion.ToString(), InstrumentationCategory.AddInRibbonCJ.ToString(), this.CurAppType.ToString(), null, null, null, null, null));
                        // A missing converter ends the click before any dialog opens, with a
                        // message and an error record.
                        if (!PDFManager.IsPdfConverterInstalled())
                        {
                            MessageBox.Show(CommonFunctions.GetFromResource((CommonFunctions.GetFromResource("PdfConverterNotInstalledMsg"))), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                            Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInRibbon.ToString(), "PdfConverterNotInstalledMsg", null, this.CurAppType.ToString()));
                            return;
                        }

                        // The activation is bracketed by ServiceStart and ServiceEnd timestamps,
                        // so PerformanceTimer holds how long activation took.
                        PerformanceTimer.ServiceStart = DateTime.Now;
                        PDFManager.Activate();
                        PerformanceTimer.ServiceEnd = DateTime.Now;
                        // Fetched once and reused for the copy, the manifest and the path passed
                        // to ShowPdfDialog, so all three refer to the same folder.
                        string tempFolderPath = CommonFunctions.GetTempPdfLocation();
                        if (ctrl == null)
                        {
                            return;
                        }

                        // The dialog opens in the user's documents folder with the PDF filter
                        // preselected (FilterIndex is 1-based, so 1 is the first filter pair).
                        // RestoreDirectory puts the process's current directory back after the
                        // dialog closes.
                        OpenFileDialog pdfFileDialog = new OpenFileDialog();
                        pdfFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        pdfFileDialog.Filter = "pdf files (*.pdf)|*.pdf|All files (*.*)|*.*";
                        pdfFileDialog.FilterIndex = 1;
                        pdfFileDialog.RestoreDirectory = true;
                        pdfFileDialog.Title = "Select PDF File";

                        // Cancelling skips straight to the reset of IsProcessing after this block.
                        if (pdfFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // Upper-casing makes the check case-insensitive: "Report.Pdf"
                                // gives ".PDF" and passes. "notes.txt" gives ".TXT" and is
                                // rejected, even though the "All files" filter lets it be picked.
                                if (Path.GetExtension(pdfFileDialog.FileName).ToUpper(System.Globalization.CultureInfo.CurrentCulture) != ".PDF")
                                {
                                    MessageBox.Show("Please select a PDF file.", CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                                    if (inst != null)
                                    {
                                        inst.IsProcessing = false;
                                    }

                                    return;
                                }
                                else
                                {
                                    // The window is marked busy only once a valid PDF is chosen,
                                    // so a second click during the copy and queueing fails the
                                    // check above and is ignored.
                                    if (inst != null)
                                    {
                                        inst.IsProcessing = true;
                                    }
                                }

                                // CopyFileToTempGetNewPath returns null if the copy fails.
                                // The user is then told and nothing is queued.
                                string filePath = this.CopyFileToTempGetNewPath(pdfFileDialog.FileName, tempFolderPath);
                                if (filePath == null)
                                {
                                    MessageBox.Show("Error: Could not copy the selected file.", CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                                    if (inst != null)
                                    {
                                        inst.IsProcessing = false;
                                    }

                                    return;
                                }

                                // The manifest must be written before ShowPdfDialog queues the
                                // worker. The path passed on uses the same "\\filelist.txt" suffix
                                // that CreateTxtFile writes to.
                                this.CreateTxtFile(filePath, tempFolderPath);
                                ////show pdf dialog
                                this.ShowPdfDialog(tempFolderPath + "\\filelist.txt");
                            }
                            catch (InvalidOperationException ex)
                            {
                                // Exceptions of these three types raised in the block above are
                                // handled here and do not reach the outer catches. Each one logs
                                // the message with the session id, shows it, records an error and
                                // clears IsProcessing.
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PDFMerge.ToString(), InstrumentationCategory.AddIn.ToString(), this.CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                                MessageBox.Show("Error: Process failed to start. Original error: " + ex.Message, "telbeno", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInRibbon.ToString(), ex.Message, ex.StackTrace, this.CurAppType.ToString()));
                                if (inst != null)
                                {
                                    inst.IsProcessing = false;
                                }
                            }
                            catch (FileNotFoundException ex)
                            {
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PDFMerge.ToString(), InstrumentationCategory.AddIn.ToString(), this.CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                                MessageBox.Show("Error: Could not read file from disk. Original error: " + ex.Message, "telbeno", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInRibbon.ToString(), ex.Message, ex.StackTrace, this.CurAppType.ToString()));
                                if (inst != null)
                                {
                                    inst.IsProcessing = false;
                                }
                            }
                            catch (SecurityException ex)
                            {
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PDFMerge.ToString(), InstrumentationCategory.AddIn.ToString(), this.CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                                MessageBox.Show("Error: Use do not have appropriate permission. Original error: " + ex.Message, "telbeno", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInRibbon.ToString(), ex.Message, ex.StackTrace, this.CurAppType.ToString()));
                                if (inst != null)
                                {
                                    inst.IsProcessing = false;
                                }
                            }
                        }

                        // Reached after a queued run, a cancelled dialog or an inner catch.
                        // Clearing the flag here lets the next click start, even though the work
                        // queued by ShowPdfDialog may still be running on the pool thread.
                        if (inst != null)
                        {
                            inst.IsProcessing = false;
                        }
                    }
                }
            }
            catch (TelbenoServiceException lsEx)
            {
                // Every outer catch clears IsProcessing first, then reports the error. When no
                // progress bar is showing it uses a message box; otherwise it stores the text in
                // ProgressMessageText for the finally block to display.
                if (inst != null)
                {
                    inst.IsProcessing = false;
                }

                // Only this service exception shows its own message in the box; the other outer
                // catches show the PdfConversionError resource text.
                if (ProgressBarStatus.IsShowing == false)
                {
                    MessageBox.Show(lsEx.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = lsEx.Message;
                }

                // Each outer catch writes the exception to the trace, then records both an error
                // entry and a log entry tagged with the session id.
                AddInTrace.WriteException(lsEx);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInRibbon.ToString(), lsEx.Message, lsEx.StackTrace, this.CurAppType.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PDFMerge.ToString(), InstrumentationCategory.AddIn.ToString(), this.CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + lsEx.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (NullReferenceException nEx)
            {
                // A null reference anywhere in the flow, including a null ctrl when ctrl.Context
                // is read, ends up here.
                if (inst != null)
                {
                    inst.IsProcessing = false;
                }

                if (ProgressBarStatus.IsShowing == false)
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("PdfConversionError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = nEx.Message;
                }

                AddInTrace.WriteException(nEx);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInRibbon.ToString(), nEx.Message, nEx.StackTrace, this.CurAppType.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PDFMerge.ToString(), InstrumentationCategory.AddIn.ToString(), this.CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + nEx.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (ArgumentNullException ax)
            {
                if (inst != null)
                {
                    inst.IsProcessing = false;
                }

                if (ProgressBarStatus.IsShowing == false)
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("PdfConversionError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = ax.Message;
                }

                AddInTrace.WriteException(ax);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInRibbon.ToString(), ax.Message, ax.StackTrace, this.CurAppType.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PDFMerge.ToString(), InstrumentationCategory.AddIn.ToString(), this.CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + ax.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (COMException cEx)
            {
                // COM failures from the Office interop calls get the same generic conversion error
                // text as the other non-service exceptions.
                if (inst != null)
                {
                    inst.IsProcessing = false;
                }

                if (ProgressBarStatus.IsShowing == false)
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("PdfConversionError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = cEx.Message;
                }

                AddInTrace.WriteException(cEx);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInRibbon.ToString(), cEx.Message, cEx.StackTrace, this.CurAppType.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PDFMerge.ToString(), InstrumentationCategory.AddIn.ToString(), this.CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + cEx.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (Exception ex)
            {
                // The catch-all must stay last; C# rejects a more specific catch placed after a
                // catch of Exception.
                if (inst != null)
                {
                    inst.IsProcessing = false;
                }

                if (ProgressBarStatus.IsShowing == false)
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("PdfConversionError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = ex.Message;
                }

                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInRibbon.ToString(), ex.Message, ex.StackTrace, this.CurAppType.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PDFMerge.ToString(), InstrumentationCategory.AddIn.ToString(), this.CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            finally
            {
                // Shows any message a catch stored while the progress bar was visible. The Trim
                // check skips text that is only whitespace.
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    MessageBox.Show(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                }

                // Clearing the text stops a stale message from reappearing on the next click.
                ProgressBarStatus.ProgressMessageText = string.Empty;
                // Runs on every exit, including the early returns, so a performance message is
                // reported even when nothing was converted.
                InstrumentationHelper.ShowPerformanceMessage(InstrumentationFunctionality.AddIn.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Copies the file into activeDir under its own name and returns the new path. For example,
        /// "C:\Docs\a.pdf" with activeDir "C:\Temp\pdf" gives "C:\Temp\pdf\a.pdf". A null or blank
        /// oldPath returns an empty string, and any exception is traced and returns null.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public string CopyFileToTempGetNewPath(string oldPath, string activeDir)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(oldPath))
                {
                    return string.Empty;
                }

                // The file name is the last part of the path, so "a.pdf" gives "a.pdf".
                string fileName = Path.GetFileName(oldPath);
                string newPath = Path.Combine(activeDir, fileName);
                // Creating the folder before copying lets the first run work when the temporary
                // location does not exist yet; CreateDirectory also builds any missing parent
                // folders.
                if (!Directory.Exists(activeDir)) ////Create directory if not exist.
                {
                    Directory.CreateDirectory(activeDir);
                }

                // Overwrite is true, so a same-named copy left by an earlier run is replaced
                // instead of making File.Copy throw.
                File.Copy(oldPath, newPath, true);
                return newPath;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Show PDF dialog of given filename
        /// </summary>
        /// <param name="fileName">string</param>
        protected void ShowPdfDialog(string fileName)
        {
            // The converter check and activation repeat here. When called from OnPdfConvertClick
            // the converter is therefore activated twice, and PerformanceTimer ends up holding the
            // timing of this second activation.
            try
            {
                if (!PDFManager.IsPdfConverterInstalled())
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("PdfConverterNotInstalledMsg"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                    return;
                }

                PerformanceTimer.ServiceStart = DateTime.Now;
                PDFManager.Activate();
                PerformanceTimer.ServiceEnd = DateTime.Now;
                object obj = fileName;
                // WaitCallback takes its state as object, so the manifest path is passed boxed in
                // obj. StartPDF runs later on a pool thread, so this method returns before the
                // conversion starts, and exceptions thrown inside StartPDF are not caught by this
                // try.
                ThreadPool.QueueUserWorkItem(new WaitCallback(StartPDF), obj);
            }
            catch (Exception ex)
            {
                // Failures while checking, activating or queueing are only traced; the user sees
                // no message from this method.
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Writes an INI-style manifest naming one file. For the path C:\Temp\pdf\a.pdf the lines
        /// are [FILES], Count=1, Delete=1 and 1="C:\Temp\pdf\a.pdf".
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public void CreateTxtFile(string fileName, string activeDir)
        {
            try
            {
                // A null file name or a blank folder returns without writing or deleting
                // filelist.txt, and no exception reaches the caller.
                if (fileName == null || string.IsNullOrWhiteSpace(activeDir))
                {
                    return;
                }

                int fileCount = 1;
                // Any manifest from an earlier run is removed before the new one is written.
                if (File.Exists(activeDir + "\\filelist.txt"))
                {
                    File.Delete(activeDir + "\\filelist.txt");
                }

                // The manifest uses the Windows-1252 code page rather than UTF-8, so whatever
                // reads it must expect that encoding.
                using (StreamWriter skTextWriter = new StreamWriter(activeDir + "\\filelist.txt", false, Encoding.GetEncoding(1252)))
                {
                    skTextWriter.WriteLine("[FILES]");
                    // Count is fixed at 1 and matches the single numbered entry written below.
                    skTextWriter.WriteLine("Count=" + fileCount.ToString());
                    skTextWriter.WriteLine("Delete=" + "1");
                    var k = 1;
                    // Entry keys start at 1, matching Count. Because k is incremented after the
                    // write, a second entry would be numbered 2.
                    skTextWriter.WriteLine(k.ToString() + "=" + "\"" + fileName + "\"");
                    k++;
                    // Leaving the using block disposes the writer, which flushes and closes the
                    // file, so the manifest is complete before ShowPdfDialog queues the worker.
                    skTextWriter.Flush();
                }
            }
            catch (Exception ex)
            {
                // Write failures are only traced. The caller carries on and still queues the
                // manifest path, whether or not the file was written.
                AddInTrace.WriteException(ex);
            }
        }
    }
}
