/*
 * Opens a view model's dialog by looking up the window type registered for the view model's exact
 * runtime type and creating a fresh window. The view model becomes the window's DataContext, so
 * BaseWindow wires up close and activate requests. Show opens the window modelessly; ShowDialog
 * hands it to ModalDialogService, which picks its owner and blocks until it closes. A single
 * shared instance is created lazily through Instance.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using System.Windows;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings;
using Symenex.DocumentAnalysis.AddIn.UI.Views;
using Symenex.DocumentAnalysis.AddIn.UI.Views.Settings;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WindowsApi;

namespace Symenex.DocumentAnalysis.AddIn.UI.Dialogs
{
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the single instance only once, even when
        /// Instance is first read from several threads.
        /// </summary>
        private static readonly Lazy<DialogService> DialogInstance = new Lazy<DialogService>(() => new DialogService());

        private readonly Dictionary<Type, Type> _registrations;
        /// <summary>
        /// One WindowsHierarchy per service instance, so the nesting of modal dialogs is tracked
        /// across every ShowDialog call.
        /// </summary>
        private readonly IModalDialogService _modalDialogService = new ModalDialogService(new WindowsHierarchy());

        public static IDialogService Instance
        {
            get { return DialogInstance.Value; }
        }

        private DialogService()
        {
            _registrations = GetRegistrations();
        }

        public void Show(WindowViewModel viewModel)
        {
            var window = GetWindow(viewModel.GetType());
            window.DataContext = viewModel;
            window.Show();
        }

        public bool? ShowDialog(WindowViewModel viewModel)
        {
            var window = GetWindow(viewModel.GetType());
            window.DataContext = viewModel;
            return _modalDialogService.ShowDialog(window);
        }

        private BaseWindow GetWindow(Type viewModelType)
        {
            Type type;

            // The lookup is by exact type: a subclass of a registered view model is not found and
            // throws the exception below.
            if (_registrations.TryGetValue(viewModelType, out type))
            {
                // Each call builds a new window through its parameterless constructor; a
                // registered view that is not a BaseWindow fails this cast.
                return (BaseWindow) Activator.CreateInstance(type);
            }
            else
            {
                throw new Exception(string.Format("The window for view model {0} is not registered.", viewModelType));
            }
        }

        private Dictionary<Type, Type> GetRegistrations()
        {
            return new Dictionary<Type, Type>()
            {
                {typeof (AboutDialogViewModel), typeof (AboutDialogView)},
                {typeof (AbbreviationAboutDialogViewModel), typeof (AbbreviationAboutDialogView)},
                {typeof (SuppressableMessageBoxViewModel), typeof(SuppressableMessageBoxView)},
                {typeof (SettingsDialogViewModel), typeof (SettingsDialogView)},
                {typeof (UsedNotDefinedRecategorizeViewModel), typeof(UsedNotDefinedRecategorizeView)},
                {typeof (YesNoDialogViewModel), typeof (YesNoDialogView)},
                {typeof (WarningDialogViewModel), typeof (WarningDialogView)},
                {typeof (AbbreviationAddDialogViewModel), typeof (AbbreviationAddDialogView)},
                {typeof (RelatedDocumentsDialogViewModel), typeof (RelatedDocumentsDialogView)},
                {typeof (InsertLoaDialogViewModel), typeof (InsertLoaDialogView)},
                {typeof (InsertTableOfAuthoritiesDialogViewModel), typeof (InsertTableOfAuthoritiesDialogView)}
            };
        }
    }
}
