using System;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI
{
    /// <summary>
    /// Command that calls the given delegates. CanExecuteChanged follows the command manager, so
    /// CommandManager.InvalidateRequerySuggested re-queries every command.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// Wraps a parameterless action, so the command parameter is ignored. A null action still
        /// reaches the null check of the other constructor.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute = null)
            : this(execute == null ? null : new Action<object>(p => execute()), canExecute)
        {
        }

        public DelegateCommand(Action<object> execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // CommandManager holds RequerySuggested handlers by weak reference. A subscriber must
            // keep its own reference to the handler, or it may be collected and stop receiving
            // events.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// With no predicate the command can always run.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public void Execute(object parameter) => _execute(parameter);
    }

    /// <summary>
    /// Command that passes its parameter, converted to T, to the given delegates.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(Convert(parameter));

        public void Execute(object parameter) => _execute(Convert(parameter));

        /// <summary>
        /// A null parameter or one already of type T is cast directly. For a non-nullable value
        /// type T, a null parameter fails that unboxing cast.
        /// </summary>
        private static T Convert(object parameter)
        {
            if (parameter == null || parameter is T)
                return (T)parameter;
            // A nullable T converts to its underlying type, so "5" becomes 5 for int?. Enum names
            // are parsed case-sensitively, and ChangeType uses the current culture for number
            // text.
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return type.IsEnum
                ? (T)Enum.Parse(type, parameter.ToString())
                : (T)System.Convert.ChangeType(parameter, type);
        }
    }
}
