// A stand-in for Microsoft Office's shared library (Microsoft.Office.Core, "office.dll"): the ribbon
// callback interfaces and the document-property and custom-XML types the add-ins use, and Office's
// late-bound calls into an add-in's ribbon callbacks (RibbonHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Office.Core
{
    public enum MsoDocProperties { msoPropertyTypeNumber = 1, msoPropertyTypeBoolean = 2, msoPropertyTypeDate = 3, msoPropertyTypeString = 4 }
    public enum MsoAppLanguageID { msoLanguageIDInstall = 1 }
    public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }

    [ComImport, Guid("000CDB0A-0000-0000-C000-000000000046")]
    public interface CustomXMLParts : IEnumerable
    {
        int Count { get; }
        CustomXMLPart this[object Index] { get; }
        CustomXMLPart Add(string XML = "", object SchemaCollection = null);
        CustomXMLParts SelectByNamespace(string NamespaceURI);
    }

    [ComImport, Guid("000CDB08-0000-0000-C000-000000000046")]
    public interface CustomXMLPart
    {
        string NamespaceURI { get; }
        string XML { get; }
        void Delete();
    }

    [ComImport, Guid("2DF8D04D-5BFA-101B-BDE5-00AA0044DE52")]
    public interface DocumentProperties : IEnumerable
    {
        int Count { get; }
        DocumentProperty this[object Index] { get; }
        DocumentProperty Add(string Name, bool LinkToContent, [Optional] object Type, [Optional] object Value, [Optional] object LinkSource);
    }

    [ComImport, Guid("2DF8D04E-5BFA-101B-BDE5-00AA0044DE52")]
    public interface DocumentProperty
    {
        string Name { get; }
        object Value { get; set; }
        MsoDocProperties Type { get; }
        void Delete();
    }

    /// <summary>A document's rights-management (IRM) settings.</summary>
    [ComImport, Guid("000C0376-0000-0000-C000-000000000046")]
    public interface Permission
    {
        bool Enabled { get; set; }
    }

    [ComImport, Guid("000C0302-0000-0000-C000-000000000046")]
    public interface CommandBars
    {
        void ExecuteMso(string idMso);
    }

    [ComImport, Guid("000C0353-0000-0000-C000-000000000046")]
    public interface LanguageSettings
    {
        int get_LanguageID(MsoAppLanguageID Id);
    }

    [ComImport, Guid("000C0396-0000-0000-C000-000000000046")]
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    [ComImport, Guid("000C0395-0000-0000-C000-000000000046")]
    public interface IRibbonControl
    {
        string Id { get; }
        dynamic Context { get; }
        string Tag { get; }
    }

    [ComImport, Guid("000C03A7-0000-0000-C000-000000000046")]
    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    /// <summary>The ribbon Office hands an add-in (onLoad): it counts what the add-in asks to refresh.</summary>
    public class RibbonUIClass : IRibbonUI
    {
        public int Invalidations { get; private set; }
        public List<string> InvalidatedControls { get; } = new List<string>();
        public void Invalidate() => Invalidations++;
        public void InvalidateControl(string ControlID) => InvalidatedControls.Add(ControlID);
    }

    /// <summary>A ribbon control as Office passes it to a callback: its id, tag and the window it is in.</summary>
    public class RibbonControlClass : IRibbonControl
    {
        public RibbonControlClass(string id, object context = null, string tag = null)
        {
            Id = id;
            Context = context;
            Tag = tag;
        }

        public string Id { get; }
        public dynamic Context { get; }
        public string Tag { get; }
    }

    /// <summary>
    /// Office's side of an add-in's ribbon: the custom UI the add-in gave (GetCustomUI) and the call Office makes when a
    /// control of it is used. Office calls the callback its onAction names late-bound (IDispatch, by name) on the ribbon
    /// object, with the arguments of the control's kind: a button (control), a toggle button or check box (control,
    /// pressed), a drop-down or gallery (control, selected item id, index), a repurposed command (control, ref cancel).
    /// The control goes as the object it is, so a callback that takes an object gets the control.
    /// </summary>
    public class RibbonHost
    {
        private const BindingFlags LateBound = BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding;
        private readonly IRibbonExtensibility _ribbon;

        public RibbonHost(IRibbonExtensibility ribbon, string ribbonId)
        {
            _ribbon = ribbon;
            CustomUI = XDocument.Parse(ribbon.GetCustomUI(ribbonId));
        }

        public XDocument CustomUI { get; }

        /// <summary>The ids (a command's idMso) of the controls with an onAction.</summary>
        public IEnumerable<string> ActionControls => CustomUI.Descendants().Where(e => e.Attribute("onAction") != null).Select(e => (string)e.Attribute("id") ?? (string)e.Attribute("idMso"));

        private XElement Control(string id) => CustomUI.Descendants().Single(e => (string)e.Attribute("id") == id || (string)e.Attribute("idMso") == id);

        private static object[] Arguments(XElement control, object context, bool pressed)
        {
            var ribbonControl = new RibbonControlClass((string)control.Attribute("id") ?? (string)control.Attribute("idMso"), context, (string)control.Attribute("tag"));
            switch (control.Name.LocalName)
            {
                case "toggleButton":
                case "checkBox":
                    return new object[] { ribbonControl, pressed };
                case "dropDown":
                case "gallery":
                    return new object[] { ribbonControl, control.Elements().Select(i => (string)i.Attribute("id")).FirstOrDefault() ?? "", 0 };
                case "command":
                    return new object[] { ribbonControl, false };
                default:
                    return new object[] { ribbonControl };
            }
        }

        private MethodBase Bind(XElement control, ref object[] args)
        {
            string name = (string)control.Attribute("onAction");
            MethodBase[] callbacks = _ribbon.GetType().GetMethods(LateBound).Where(m => m.Name == name).ToArray<MethodBase>();
            if (callbacks.Length == 0)
                throw new MissingMethodException(_ribbon.GetType().FullName, name);
            return Type.DefaultBinder.BindToMethod(LateBound, callbacks, ref args, null, null, null, out _);
        }

        /// <summary>The callback Office's call reaches for the control's onAction (MissingMethodException when it reaches none).</summary>
        public MethodBase OnActionCallback(string id)
        {
            XElement control = Control(id);
            object[] args = Arguments(control, null, true);
            return Bind(control, ref args);
        }

        /// <summary>A click on the control in the window (context): its onAction called as Office calls it. Returns the arguments after the call (a command's cancel last).</summary>
        public object[] OnAction(string id, object context, bool pressed = true)
        {
            XElement control = Control(id);
            object[] args = Arguments(control, context, pressed);
            Bind(control, ref args).Invoke(_ribbon, args);
            return args;
        }
    }
}
