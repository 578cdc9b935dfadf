// A stand-in for Visual Studio Tools for Office (Microsoft.Office.Tools, .Word, .Ribbon) and its runtime: the add-in
// base with its start-up and shut-down sequence, the factory that hands it the Word application, and the task panes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.Office.Tools
{
    /// <summary>Creates the VSTO objects of an add-in; the Word factory also holds the Word application.</summary>
    public abstract class Factory
    {
        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object dataHost, string primaryCookie, string identifier, object containerComponent)
            => new CustomTaskPaneCollection();

        public SmartTagCollection CreateSmartTagCollection(IServiceProvider serviceProvider, object dataHost, string primaryCookie, string identifier, object containerComponent)
            => new SmartTagCollection();

        public Ribbon.RibbonFactory GetRibbonFactory() => new Ribbon.RibbonFactory();

        internal abstract object GetHostItem(Type type, string cookie);
    }

    /// <summary>
    /// The base of an add-in. Start runs what the VSTO runtime runs when Office loads the add-in
    /// (Initialize, data bindings, FinishInitialization, whose OnStartup raises Startup); Stop runs OnShutdown.
    /// </summary>
    public class AddInBase : IDisposable, ISupportInitialize
    {
        private readonly Factory _factory;

        public AddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            _factory = factory;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        /// <summary>No data is cached in documents by the stand-in.</summary>
        protected ICachedDataProvider DataHost => null;

        public void Start()
        {
            Initialize();
            InitializeDataBindings();
            FinishInitialization();
        }

        public void Stop() => OnShutdown();

        protected virtual void Initialize() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void FinishInitialization() { }
        protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);
        protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);
        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() => null;

        /// <summary>The ribbon object Office asks the add-in for (IRibbonExtensibility.GetCustomUI gives its XML).</summary>
        public IRibbonExtensibility RequestRibbon() => CreateRibbonExtensibilityObject();

        protected T GetHostItem<T>(Type type, string cookie) => (T)_factory.GetHostItem(type, cookie);

        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }

    /// <summary>A task pane: a WinForms user control shown beside a document window.</summary>
    public class CustomTaskPane : IDisposable
    {
        private bool _visible;

        internal CustomTaskPane(UserControl control, string title, object window)
        {
            Control = control;
            Title = title;
            Window = window;
        }

        public event EventHandler VisibleChanged;

        public UserControl Control { get; }
        public string Title { get; }
        public object Window { get; }
        public int Width { get; set; }

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose() => Control?.Dispose();
    }

    public class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>, IDisposable, ISupportInitialize
    {
        private readonly List<CustomTaskPane> _panes = new List<CustomTaskPane>();

        public int Count => _panes.Count;
        public CustomTaskPane this[int index] => _panes[index];

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            var pane = new CustomTaskPane(control, title, window);
            _panes.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            customTaskPane.Dispose();
            return _panes.Remove(customTaskPane);
        }

        public IEnumerator<CustomTaskPane> GetEnumerator() => _panes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void BeginInit() { }
        public void EndInit() { }

        public void Dispose()
        {
            foreach (var pane in _panes) pane.Dispose();
            _panes.Clear();
        }
    }

    /// <summary>Smart tags: the add-ins declare none.</summary>
    public class SmartTagCollection : IDisposable, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }
}

namespace Microsoft.Office.Tools.Word
{
    /// <summary>The Word factory: gives the add-in the Word application it runs in.</summary>
    public class ApplicationFactory : Factory
    {
        private readonly Microsoft.Office.Interop.Word.Application _application;

        public ApplicationFactory(Microsoft.Office.Interop.Word.Application application)
        {
            _application = application;
        }

        internal override object GetHostItem(Type type, string cookie)
            => type.IsInstanceOfType(_application) ? _application : throw new ArgumentException("No host item " + cookie + " of type " + type);

        public Document GetVstoObject(Microsoft.Office.Interop.Word.Document document) => new Document(document);
    }

    /// <summary>The VSTO host item of a Word document.</summary>
    public class Document
    {
        internal Document(Microsoft.Office.Interop.Word.Document innerObject)
        {
            InnerObject = innerObject;
        }

        public Microsoft.Office.Interop.Word.Document InnerObject { get; }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public class RibbonFactory
    {
    }

    /// <summary>The base of an add-in's generated ThisRibbonCollection.</summary>
    public class RibbonCollectionBase
    {
        public RibbonCollectionBase(RibbonFactory factory)
        {
        }
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }

    /// <summary>Data cached in a document by an add-in.</summary>
    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }
}
