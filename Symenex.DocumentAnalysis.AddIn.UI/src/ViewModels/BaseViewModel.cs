/*
 * Base class for view models. It exposes the shared configuration, raises PropertyChanged
 * notifications by name or from a property lambda, and offers helpers that build a yes/no or
 * warning dialog view model. These helpers show the dialog through the DialogService singleton and
 * return the user's answer.
 */
using System.Runtime.CompilerServices;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public IConfiguration Configuration
        {
            get { return ConfigurationProvider.Configuration; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate first means that a subscriber removed between the null check
            // and the call cannot cause a null dereference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises PropertyChanged for the property the expression names, e.g. () => Title.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            // The lambda body must be a member access such as () => Title; any other expression
            // throws InvalidCastException here.
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        protected void FireEvent(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected bool ShowDialogWithQuestion(string message)
        {
            var yesNoDialogViewModel = new YesNoDialogViewModel(message);
            DialogService.Instance.ShowDialog(yesNoDialogViewModel);

            // Result is read as soon as ShowDialog returns.
            return yesNoDialogViewModel.Result;
        }

        /// <summary>
        /// This method is static so it can be called without a view model instance. It swaps the
        /// default buttons for refresh and close labels, and the result is true when the refresh
        /// answer is chosen.
        /// </summary>
        public static bool ShowDialogWithRefreshButton(string message)
        {
            var yesNoDialogViewModel = new YesNoDialogViewModel(message,
                Resources.DialogRefreshButtonText,
                Resources.WarningDialogCloseButtonText);
            DialogService.Instance.ShowDialog(yesNoDialogViewModel);

            return yesNoDialogViewModel.Result;
        }

        protected void ShowWarningDialog(string message)
        {
            var warningDialogViewModel = new WarningDialogViewModel(message);
            DialogService.Instance.ShowDialog(warningDialogViewModel);
        }
    }
}
