using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Word;
using Symenex.DocumentAnalysis.AddIn;
using Word = Microsoft.Office.Interop.Word;

namespace StartDocumentAnalysisAddIn
{
    /// <summary>
    /// Does Word's part in starting the document-analysis add-in, on the stand-in Word: opens a document, loads the
    /// add-in through its VSTO entry, runs its start-up, asks it for its ribbon and calls the ribbon callbacks as
    /// Word does when it draws the ribbon and when a button is clicked.
    /// Usage: StartDocumentAnalysisAddIn.exe [document.docx|document.xml]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            var path = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.xml"));
            var word = new Word.ApplicationClass();
            object file = path;
            var document = word.Documents.Open(ref file);
            Console.WriteLine($"Word: opened {document.Name} ({document.Content.Text.Length} characters)");

            var addIn = new ThisAddIn(new ApplicationFactory(word), null);
            addIn.Start();
            Console.WriteLine("Add-in: start-up ran");

            // The product key is checked on a worker thread; until it fails, ProductKeyValidated reads true.
            var wait = Stopwatch.StartNew();
            while (addIn.ProductKeyValidated && wait.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(100);
            }
            Console.WriteLine($"Licence: product key valid = {addIn.ProductKeyValidated} (no key is configured, so every ribbon button's getEnabled is false)");

            Console.WriteLine("Ribbon: Word asks the add-in for its ribbon object (RibbonXml)");
            try
            {
                Ribbon(addIn, word, path);
            }
            catch (TypeLoadException ex)
            {
                // RibbonXml declares WPF events (RoutedEventHandler); Mono has no PresentationCore, so Word's ribbon
                // and everything after it (task panes, dialogs) run on Windows only.
                Console.WriteLine("The start stops here under Mono: " + ex.Message);
            }

            addIn.Stop();
            Console.WriteLine("Add-in: shut down");
            return 0;
        }

        static void Ribbon(ThisAddIn addIn, Word.Application word, string path)
        {
            var ribbon = (RibbonXml)addIn.RequestRibbon();
            var xml = ribbon.GetCustomUI("Microsoft.Word.Document");
            var controls = XDocument.Parse(xml).Descendants().Where(e => e.Attribute("getLabel") != null).ToList();
            Console.WriteLine($"Ribbon: GetCustomUI gave {xml.Length} characters, {controls.Count} controls");
            var ribbonUi = new RibbonUIClass();
            ribbon.Ribbon_Load(ribbonUi);

            // Word draws each control from its callbacks.
            foreach (var c in controls)
            {
                var control = new RibbonControlClass((string)c.Attribute("id"), word.ActiveWindow, (string)c.Attribute("tag"));
                Console.WriteLine($"  {control.Id,-30} label \"{ribbon.getLabel(control)}\", enabled {ribbon.getEnabled(control)}, supertip \"{ribbon.getSupertip(control)}\"");
            }

            // A click reaches onAction only when the control is enabled.
            foreach (var id in new[] { "buttonAnalyze", "buttonT_Definitions", "buttonAbout" })
            {
                var control = new RibbonControlClass(id, word.ActiveWindow, (string)controls.First(c => (string)c.Attribute("id") == id).Attribute("tag"));
                if (ribbon.getEnabled(control))
                {
                    ribbon.onAction(control);
                    Console.WriteLine($"Click {id}: onAction ran");
                }
                else
                {
                    Console.WriteLine($"Click {id}: the button is disabled, Word delivers no click");
                }
            }

            // The add-in follows Word's events: a newly opened document makes it refresh the ribbon. Word only
            // activates a path it has open already, so the second document is a copy.
            var before = ribbonUi.Invalidations;
            var copy = Path.Combine(Path.GetTempPath(), "Second " + Path.GetFileName(path));
            File.Copy(path, copy, true);
            object second = copy;
            word.Documents.Open(ref second);
            Console.WriteLine($"Word: opened a second document, the add-in invalidated the ribbon {ribbonUi.Invalidations - before} more time(s)");
            File.Delete(copy);
        }
    }
}
