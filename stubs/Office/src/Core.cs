// A stand-in for Microsoft Office's shared library (Microsoft.Office.Core, "office.dll"): the ribbon
// callback interfaces and the document-property and custom-XML types the add-ins use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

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
}
