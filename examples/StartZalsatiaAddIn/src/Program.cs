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

            // The services the add-in calls, on a free port, written as ServiceUrl into the add-in's ConfigManager.xml (the
            // copy in the install folder, here this program's folder) before the add-in reads it; the user is not entitled
            // to any feature.
            var server = new ZalsatiaServicesServer(null, 0);
            var configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TelbenoConfiguration.ConfigFileName);
            var configXml = XDocument.Load(configFile);
            configXml.Root.Element("DataStore").Elements("SingleValueItem").Single(e => (string)e.Attribute("Name") == "ServiceUrl").SetAttributeValue("Value", server.BaseUrl);
            configXml.Save(configFile);
            var config = TelbenoConfiguration.TelbenoConfigurationInstance;
            Console.WriteLine($"Services: {config.GetSingleValue("ServiceUrl")} (ServiceUrl in {configFile}), adaptation {config.Adaptation}");

            // The installer puts the context menu into the roaming folder (Telbeno.Zalsatia.UserStorageDataUpdater copies the bundled files there).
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
            // What the sign-in window (WPF) does once the service took the user: keep the user id and the entitlement.
            Telbeno.Zalsatia.Preferences.PreferencesDialogHelper.Current.ExecuteUpdateEntitlement("jane");
            Console.WriteLine($"Sign-in: jane, entitled to document tools {security.UserEntitlement.DocTools}, WordRake {security.UserEntitlement.WordRakeWord}");

            // Word draws each control from its callbacks; a click reaches onAction only when the control is visible and enabled.
            foreach (var c in controls)
            {
                var control = new RibbonControlClass((string)c.Attribute("id"), word.ActiveWindow, (string)c.Attribute("tag"));
                var visible = c.Attribute("getVisible") == null || (bool)Call(ribbon, (string)c.Attribute("getVisible"), control);
                var enabled = c.Attribute("getEnabled") == null || (bool)Call(ribbon, (string)c.Attribute("getEnabled"), control);
                Console.WriteLine($"  {control.Id,-36} visible {visible,-5} enabled {enabled}");
            }

            // Search and About run after the sign-in check of the Preferences assembly shipped with the add-in.
            foreach (var id in new[] { "btnPermanentHyperlink", "btnDTPaneTOA", "btnWordRake", "togglbtnSearch", "btnAbout" })
            {
                var c = controls.First(e => (string)e.Attribute("id") == id);
                var control = new RibbonControlClass(id, word.ActiveWindow, (string)c.Attribute("tag"));
                var received = server.Requests.Count;
                if (c.Attribute("getEnabled") != null && !(bool)Call(ribbon, (string)c.Attribute("getEnabled"), control))
                {
                    Console.WriteLine($"Click {id}: the button is disabled, Word delivers no click");
                    continue;
                }
                // A toggle button's pressed state goes to the callbacks that take it.
                if (c.Name.LocalName == "toggleButton" && ribbon.GetType().GetMethod((string)c.Attribute("onAction"), new[] { typeof(IRibbonControl), typeof(bool) }) != null)
                    Call(ribbon, (string)c.Attribute("onAction"), control, true);
                else
                    Call(ribbon, (string)c.Attribute("onAction"), control);
                Console.WriteLine($"Click {id}: {(string)c.Attribute("onAction")} ran, the services received {string.Join(", ", server.Requests.Skip(received).Select(r => r.Split(' ')[0]).DefaultIfEmpty("nothing"))}");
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
            catch (TargetInvocationException ex) when (ex.InnerException is System.ComponentModel.Win32Exception && ex.InnerException.StackTrace.Contains("Process.Start"))
            {
                // The callback handed a page to the shell (Process.Start), which has no browser here.
                Console.WriteLine($"  {callback}: handed its page to the shell, which has no browser here ({ex.InnerException.Message})");
                return false;
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }
    }
}
