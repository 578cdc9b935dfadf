/*
 * Two attached bool properties move keyboard focus from XAML or bindings. FocusFirst, once set
 * true on a Control, hooks the control's Loaded event so that focus moves to the next element in
 * traversal order each time the control loads. IsFocused calls Focus on its element whenever the
 * value changes to true. Both act only in their change callbacks, so nothing happens while a value
 * stays the same.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.Behaviors
{
    public static class FocusBehavior
    {
        public static readonly DependencyProperty FocusFirstProperty =
            DependencyProperty.RegisterAttached(
                "FocusFirst",
                typeof(bool),
                typeof(FocusBehavior),
                new PropertyMetadata(false, OnFocusFirstPropertyChanged));

        public static bool GetFocusFirst(Control control)
        {
            return (bool)control.GetValue(FocusFirstProperty);
        }

        public static void SetFocusFirst(Control control, bool value)
        {
            control.SetValue(FocusFirstProperty, value);
        }

        private static void OnFocusFirstPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var control = obj as Control;
            if (control == null || !(args.NewValue is bool))
            {
                return;
            }
            // Only a change to true subscribes. The handler captures the control and runs on every
            // Loaded event the control raises after that.
            if ((bool)args.NewValue)
            {
                control.Loaded += (sender, e) =>
                {
                    // MoveFocus with Next asks WPF for the next focusable element in traversal
                    // order, starting from this control.
                    control.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                };
            }
        }

        public static void SetIsFocused(DependencyObject element, bool value)
        {
            element.SetValue(IsFocusedProperty, value);
        }

        public static bool GetIsFocused(DependencyObject element)
        {
            return (bool)element.GetValue(IsFocusedProperty);
        }

        public static readonly DependencyProperty IsFocusedProperty =
                    DependencyProperty.RegisterAttached("IsFocused", typeof(bool),
                    typeof(FocusBehavior),
                    new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));


        /// <summary>
        /// WPF raises this only when the value changes, so a binding must go back to false before a
        /// second true can refocus the element. d is cast straight to UIElement, so the property is
        /// meant for UI elements.
        /// </summary>
        private static void OnIsFocusedPropertyChanged(
          DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uie = (UIElement)d;

            if ((bool)e.NewValue)
            {
                uie.Focus();
            }
        }
    }
}
