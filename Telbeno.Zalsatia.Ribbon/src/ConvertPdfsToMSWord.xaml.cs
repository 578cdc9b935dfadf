/*
 * Shows a WPF window listing attachment names, all preselected, and on OK opens each chosen PDF in
 * an external converter by matching the selected names against the full paths in FileNames. Each
 * match goes through ShowPdfDialog, which checks that the converter is installed and hands the
 * path to StartPDF on a thread-pool thread. Cancel closes the window and then deletes every .pdf
 * file in the shared temp PDF folder. Failures are mostly written to AddInTrace rather than
 * rethrown, so a fault leaves the window open or partly filled instead of ending the host.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using Telbeno.Zalsatia.Logger;
using System.Windows.Controls;
using Telbeno.Zalsatia.Common;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// Interaction logic for ConvertPdfsToMSWord.xaml
    /// </summary>
	public partial class ConvertPdfsToMSWord : Window
    {
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public string[] FileNames { get; set; }
		
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public ConvertPdfsToMSWord(List<string> FileNames)
        {
            try
            {
                InitializeComponent();
                // Binds the list to the names passed in and selects them all, so pressing OK
                // without changes converts every listed file; any exception here is only traced.
                listOfAttachments.ItemsSource = FileNames;
                listOfAttachments.SelectAll();
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        void ButtonOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Full paths come from the FileNames property, not from the list the constructor
                // bound, so the property must be set before OK is pressed.
                string[] allPdfs = FileNames;
                // One slot per selected item; i advances only on a match, so an item with no
                // matching path leaves its slot null.
                string[] allSelectedPdf = new string[listOfAttachments.SelectedItems.Count];
                if (listOfAttachments.SelectedItems.Count > 0)
                {
                    string folderName = CommonFunctions.GetTempPdfLocation() + "\\";
                    int i = 0;
                    foreach (object name in listOfAttachments.SelectedItems)
                    {
                        foreach (string pdfName in allPdfs)
                        {
                            string[] pdfNameArr = pdfName.Split('\\');

                            // Compares the item text with the last backslash-separated segment of
                            // each path, so items are expected to be bare file names; e.g. item
                            // "a.pdf" matches path "C:\tmp\a.pdf".
                            if (pdfNameArr[pdfNameArr.Length - 1] == name.ToString())
                            {

                                allSelectedPdf[i] = pdfName;
                                // Each match is launched straight away inside the loop rather than
                                // after all paths are collected.
                                ShowPdfDialog(allSelectedPdf[i].ToString());
                                i++;
                            }
                        }
                    }
                    // Errors raised while closing are shown to the user in a message box; anything
                    // else falls to the outer handler and is only traced.
                    try
                    {
                        // Length equals the selected count, which is positive in this branch, so
                        // the window closes once the launches have been queued.
                        if (allSelectedPdf.Length > 0)
                            Close();
                    }
                    catch (InvalidOperationException exception)
                    {
						System.Windows.Forms.MessageBox.Show("Error: Process failed to start. Original error: " + exception.Message, "telbeno", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (System.Windows.Forms.MessageBoxOptions)0);
                    }
                    catch (FileNotFoundException exception)
                    {
						System.Windows.Forms.MessageBox.Show("Error: Could not read file from disk. Original error: " + exception.Message, "telbeno", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (System.Windows.Forms.MessageBoxOptions)0);
                    }
                    catch (System.Security.SecurityException exception)
                    {
						System.Windows.Forms.MessageBox.Show("Error: Use do not have appropriate permission. Original error: " + exception.Message, "telbeno", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (System.Windows.Forms.MessageBoxOptions)0);
                    }
                }
                else
					System.Windows.Forms.MessageBox.Show("Please select at least one file.", CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (System.Windows.Forms.MessageBoxOptions)0);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        void ButtonCancelClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window is closed before the temp PDFs are deleted; the cleanup still runs
                // after Close returns.
                Close();
                ClosePdfSelectionBox();
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Diagnostics.ProcessStartInfo")]
        private void ShowPdfDialog(string fileName)
        {
            try{
            // Without the converter no process is started and the user sees the resource message
            // instead.
            if (PDFManager.IsPdfConverterInstalled())
            {				
				PDFManager.Activate();                
				object SafeWorkingFileName=fileName;
				// Queued to the thread pool so Process.Start runs off the UI thread and the click
				// handler does not wait for it.
				ThreadPool.QueueUserWorkItem(new WaitCallback(StartPDF), SafeWorkingFileName);
            }
            else
				System.Windows.Forms.MessageBox.Show(CommonFunctions.GetFromResource("PdfConverterNotInstalledMsg"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (System.Windows.Forms.MessageBoxOptions)0);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }


        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        public static void StartPDF(object ObjFileName)
        {
            try
            {
                // A null state ends the work item without starting anything.
                if (ObjFileName == null)
                {
                    return;
                }

                string FileName = ObjFileName.ToString();
                ProcessStartInfo psi = new ProcessStartInfo();					
					// InstallLocation is joined without adding a separator, so it must already end
					// with a backslash.
					psi.FileName = PDFManager.InstallLocation + @"NPDFAssist.exe";
					// The path is wrapped in quotes so spaces survive as one argument; e.g. C:\My
					// Files\a.pdf becomes -o1 "C:\My Files\a.pdf".
					psi.Arguments = "-o1 \"" + FileName + "\"";							 
				                    // The using block only releases the Process object; it neither
				                    // waits for nor ends the launched program.
				                    using (Process SafePDFHandle = Process.Start(psi))
                    {						
                    }						
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        private void ClosePdfSelectionBox()
        {
            try
            {
                // Sweeps the whole temp PDF folder, not just the files this window listed.
                string[] fileList = Directory.GetFiles(CommonFunctions.GetTempPdfLocation() + "\\");
                foreach (string f in fileList)
                {
                    // The extension is lowercased so .PDF and .Pdf files are removed too.
                    if (System.IO.Path.GetExtension(f).ToLower() == ".pdf")
                    {
                        try
                        {
                            // Attributes are reset first because File.Delete refuses read-only
                            // files.
                            File.SetAttributes(f, FileAttributes.Normal);
                            File.Delete(f);
                        }
                        catch (IOException exception)
                        {
                            // A locked file is traced and skipped so the sweep goes on with the
                            // rest.
                            AddInTrace.WriteException(exception);
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException exception)
            {
                // Access denied ends the whole sweep, since this catch sits outside the loop.
                AddInTrace.WriteException(exception);
            }
        }
    }
}
