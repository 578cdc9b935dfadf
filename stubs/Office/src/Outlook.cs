// A stand-in for Microsoft Outlook's object model (Microsoft.Office.Interop.Outlook): the application and
// mail item the feedback mail is written with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0 }

    [ComImport, Guid("00063001-0000-0000-C000-000000000046")]
    public interface _Application
    {
        Inspector ActiveInspector();
        object CreateItem(OlItemType ItemType);
    }

    [ComImport, Guid("00063001-0000-0000-C000-000000000047"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application
    {
    }

    [ComImport, Guid("00063034-0000-0000-C000-000000000046")]
    public interface _MailItem
    {
        string Body { get; set; }
        PropertyAccessor PropertyAccessor { get; }
        string Subject { get; set; }
        string To { get; set; }
        UserProperties UserProperties { get; }
        void Display([Optional] object Modal);
        void Save();
    }

    [ComImport, Guid("00063034-0000-0000-C000-000000000047")]
    public interface MailItem : _MailItem
    {
    }

    [ComImport, Guid("00063005-0000-0000-C000-000000000046")]
    public interface Inspector
    {
        object CurrentItem { get; }
    }

    [ComImport, Guid("0006302D-0000-0000-C000-000000000046")]
    public interface PropertyAccessor
    {
        object GetProperties(object SchemaNames);
        object GetProperty(string SchemaName);
        void SetProperty(string SchemaName, object Value);
    }

    [ComImport, Guid("0006303D-0000-0000-C000-000000000046")]
    public interface UserProperties : System.Collections.IEnumerable
    {
        UserProperty Find(string Name, [Optional] object Custom);
        void Remove(int Index);
    }

    [ComImport, Guid("00063042-0000-0000-C000-000000000046")]
    public interface UserProperty
    {
        dynamic Value { get; set; }
        void Delete();
    }
}

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>Outlook, held in memory: it makes mail items; the inspector shows the last one displayed.</summary>
    public class ApplicationClass : Application
    {
        private MailItemClass _displayed;
        public Inspector ActiveInspector() => _displayed == null ? null : new InspectorClass(_displayed);

        public object CreateItem(OlItemType ItemType)
        {
            var item = new MailItemClass();
            item.Displayed += () => _displayed = item;
            return item;
        }
    }

    public class InspectorClass : Inspector
    {
        internal InspectorClass(object item) { CurrentItem = item; }
        public object CurrentItem { get; }
    }

    /// <summary>A mail draft. Display and Save write it as an .eml file under the temp folder's "Outlook Drafts", where the user opens it.</summary>
    public class MailItemClass : MailItem
    {
        private readonly PropertyAccessorClass _properties = new PropertyAccessorClass();
        private readonly UserPropertiesClass _userProperties = new UserPropertiesClass();
        internal event Action Displayed;

        public string Body { get; set; } = "";
        public PropertyAccessor PropertyAccessor => _properties;
        public string Subject { get; set; } = "";
        public string To { get; set; } = "";
        public UserProperties UserProperties => _userProperties;
        public string DraftPath { get; private set; }

        /// <summary>
        /// Modal is ignored here: the item is only saved and recorded as displayed. In Outlook, a
        /// true Modal keeps the call waiting until the inspector is closed.
        /// </summary>
        public void Display(object Modal)
        {
            Save();
            Displayed?.Invoke();
        }

        public void Save()
        {
            var folder = Path.Combine(Path.GetTempPath(), "Outlook Drafts");
            Directory.CreateDirectory(folder);
            DraftPath = DraftPath ?? Path.Combine(folder, Guid.NewGuid().ToString("N") + ".eml");
            File.WriteAllText(DraftPath, "To: " + To + "\r\nSubject: " + Subject + "\r\nX-Unsent: 1\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n" + Body);
        }
    }

    public class PropertyAccessorClass : PropertyAccessor
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        /// <summary>
        /// This stub throws on the first name it does not hold. Outlook instead returns an array in
        /// which each failing property holds an error value.
        /// </summary>
        public object GetProperties(object SchemaNames) => ((IEnumerable)SchemaNames).Cast<string>().Select(GetProperty).ToArray();
        public object GetProperty(string SchemaName) => _values.TryGetValue(SchemaName, out var v) ? v : throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
        public void SetProperty(string SchemaName, object Value) => _values[SchemaName] = Value;
    }

    public class UserPropertiesClass : UserProperties
    {
        private readonly List<UserPropertyClass> _items = new List<UserPropertyClass>();
        public UserProperty Find(string Name, object Custom) => _items.FirstOrDefault(p => p.Name == Name);
        internal void Delete(UserPropertyClass item) => _items.Remove(item);
        public void Remove(int Index) => _items.RemoveAt(Index - 1);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class UserPropertyClass : UserProperty
    {
        public string Name { get; set; }
        public object Value { get; set; }
        internal UserPropertiesClass Owner { get; set; }
        public void Delete() => Owner?.Delete(this);
    }
}

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>Excel's application; named by the ribbon's shared code, which this stand-in does not run.</summary>
    public interface Application
    {
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>PowerPoint's application; named by the ribbon's shared code, which this stand-in does not run.</summary>
    public interface Application
    {
    }
}
