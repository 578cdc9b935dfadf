using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Word;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.Word;
using ZalsatiaServices;
using Word = Microsoft.Office.Interop.Word;

namespace StartZalsatiaAddIn
{
    /// <summary>
    /// Does Word's part in starting the Telbeno Zalsatia add-in, on the stand-in Word and the stand-in Zalsatia
    /// services: opens a brief, loads the add-in through its VSTO entry, runs its start-up, asks it for its ribbon
    /// and calls the ribbon callbacks by the names the ribbon XML gives, as Word does when it draws the ribbon and
    /// when a button is clicked.
    /// Usage: StartZalsatiaAddIn.exe [document.docx|document.xml]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            var path = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "brief.xml"));
            var config = TelbenoConfiguration.TelbenoConfigurationInstance;

            // The services the add-in calls, pointed at by ServiceUrl; the user is not entitled to any feature.
            var server = new ZalsatiaServicesServer(null, 0);
            var store = config.ConfigDocument.Root.Element("DataStore");
            store.Elements("SingleValueItem").Where(e => (string)e.Attribute("Name") == "ServiceUrl").Remove();
            store.Add(new XElement("SingleValueItem", new XAttribute("Name", "ServiceUrl"), new XAttribute("Value", server.BaseUrl)));
            Console.WriteLine($"Services: {server.BaseUrl}, adaptation {config.Adaptation}");

            // The installer puts the context menu into the roaming folder (033 copies the bundled files there).
            if (!File.Exists(config.TelbenoCommonUserFolderPath + "ContextMenu.xml"))
                File.Copy(Path.Combine(config.TelbenoFolderPath, "ZalsaRen", "LMOLA", "ContextMenu.xml"), config.TelbenoCommonUserFolderPath + "ContextMenu.xml");

            var word = new Word.ApplicationClass();
            object file = path;
            var document = word.Documents.Open(ref file);
            Console.WriteLine($"Word: opened {document.Name} ({document.Content.Text.Length} characters)");

            var addIn = new WordAddIn(new ApplicationFactory(word), null);
            addIn.Start();
            Console.WriteLine("Add-in: start-up ran");

            var ribbon = (WordRibbon)addIn.RequestRibbon();
            var xml = ribbon.GetCustomUI("Microsoft.Word.Document");
            var ui = XDocument.Parse(xml);
            var controls = ui.Descendants().Where(e => e.Attribute("id") != null && e.Attribute("onAction") != null).ToList();
            Console.WriteLine($"Ribbon: GetCustomUI gave {xml.Length} characters, {controls.Count} controls with an action");
            var ribbonUi = new RibbonUIClass();
            Call(ribbon, (string)ui.Root.Attribute("onLoad"), ribbonUi);

            var security = new SecurityManager();
            security.AuthenticateUser("jane", null);
            Console.WriteLine($"Sign-in: jane, entitled to document tools {security.UserEntitlement.DocTools}, WordRake {security.UserEntitlement.WordRakeWord}");

            // Word draws each control from its callbacks; a click reaches onAction only when the control is visible and enabled.
            foreach (var c in controls)
            {
                var control = new RibbonControlClass((string)c.Attribute("id"), word.ActiveWindow, (string)c.Attribute("tag"));
                var visible = c.Attribute("getVisible") == null || (bool)Call(ribbon, (string)c.Attribute("getVisible"), control);
                var enabled = c.Attribute("getEnabled") == null || (bool)Call(ribbon, (string)c.Attribute("getEnabled"), control);
                Console.WriteLine($"  {control.Id,-36} visible {visible,-5} enabled {enabled}");
            }

            // About opens its page only after the sign-in check of the Preferences dialogs (WPF), which this console does not load.
            foreach (var id in new[] { "btnPermanentHyperlink", "btnDTPaneTOA", "btnWordRake", "btnAbout" })
            {
                var c = controls.First(e => (string)e.Attribute("id") == id);
                var control = new RibbonControlClass(id, word.ActiveWindow, (string)c.Attribute("tag"));
                if (c.Attribute("getEnabled") != null && !(bool)Call(ribbon, (string)c.Attribute("getEnabled"), control))
                {
                    Console.WriteLine($"Click {id}: the button is disabled, Word delivers no click");
                    continue;
                }
                if (c.Name.LocalName == "toggleButton")
                    Call(ribbon, (string)c.Attribute("onAction"), control, true);
                else
                    Call(ribbon, (string)c.Attribute("onAction"), control);
                Console.WriteLine($"Click {id}: {(string)c.Attribute("onAction")} ran");
            }

            addIn.Stop();
            server.Dispose();
            Console.WriteLine("Add-in: shut down");
            return 0;
        }

        static bool NeedsWpf(Exception ex) =>
            (ex is FileNotFoundException || ex is TypeLoadException) && new[] { "PresentationCore", "PresentationFramework", "WindowsBase", "System.Xaml" }.Any(ex.Message.Contains);

        // Word finds a callback by its name on the ribbon object.
        static object Call(object ribbon, string callback, params object[] arguments)
        {
            try
            {
                return ribbon.GetType().GetMethod(callback, BindingFlags.Public | BindingFlags.Instance, null, arguments.Select(a => a is RibbonUIClass ? typeof(IRibbonUI) : a is bool ? typeof(bool) : typeof(IRibbonControl)).ToArray(), null).Invoke(ribbon, arguments);
            }
            catch (TargetInvocationException ex) when (NeedsWpf(ex.InnerException))
            {
                // Mono has no WPF (PresentationCore, PresentationFramework, WindowsBase): this callback and what it
                // would show run on Windows only.
                Console.WriteLine($"  {callback}: needs WPF, which Mono lacks ({ex.InnerException.Message.Split(',')[0]})");
                return false;
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }
    }
}
