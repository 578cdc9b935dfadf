using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls.RichTextBox
{
    /// <summary>
    /// Represents a set of buttons that provide the ability to apply text formatting.
    /// </summary>
    /// <remarks>
    /// Use this control with a <see cref="FormattedRichTextBox"/> to create your own rich text editor.
    /// </remarks>
    [TemplatePart(Name = ToggleSubscriptButtonPartName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = ToggleSuperscriptButtonPartName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = InsertSymbolButtonPartName, Type = typeof(Button))]
    [TemplatePart(Name = ToggleUnderlineButtonPartName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = ToggleItalicButtonPartName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = ToggleBoldButtonPartName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = InsertSpaceButtonPartName, Type = typeof(Button))]
    [TemplatePart(Name = InsertHyphenButtonPartName, Type = typeof(Button))]
    [TemplatePart(Name = HighlightComboBoxPartName, Type = typeof(ComboBox))]
    [TemplatePart(Name = HighlightButtonPartName, Type = typeof(Button))]
    public class RichTextBoxFormattingButtons : Control
    {
        /// <summary>
        /// These names must match the x:Name values in the control template; a part whose name
        /// differs is skipped without error.
        /// </summary>
        private const string ToggleSubscriptButtonPartName = "PART_ToggleSubscriptButton";
        private const string ToggleSuperscriptButtonPartName = "PART_ToggleSuperscriptButton";
        private const string InsertSymbolButtonPartName = "PART_InsertSymbolButton";
        private const string ToggleUnderlineButtonPartName = "PART_ToggleUnderlineButton";
        private const string ToggleItalicButtonPartName = "PART_ToggleItalicButton";
        private const string ToggleBoldButtonPartName = "PART_ToggleBoldButton";
        private const string InsertSpaceButtonPartName = "PART_InsertSpaceButton";
        private const string InsertHyphenButtonPartName = "PART_InsertHyphenButton";
        private const string HighlightComboBoxPartName = "PART_HighlightComboBox";
        private const string HighlightButtonPartName = "PART_HighlightButton";
        /// <summary>
        /// Identifies the <see cref="IsSuperscriptChecked"/> <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty IsSuperscriptCheckedProperty =
            DependencyProperty.Register("IsSuperscriptChecked", typeof(bool?),
            typeof(RichTextBoxFormattingButtons), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsSubscriptChecked"/> <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty IsSubscriptCheckedProperty =
            DependencyProperty.Register("IsSubscriptChecked", typeof(bool?),
            typeof(RichTextBoxFormattingButtons), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsBoldChecked"/> <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty IsBoldCheckedProperty =
            DependencyProperty.Register("IsBoldChecked", typeof(bool?),
            typeof(RichTextBoxFormattingButtons), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IsItalicChecked"/> <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty IsItalicCheckedProperty =
            DependencyProperty.Register("IsItalicChecked", typeof(bool?),
            typeof(RichTextBoxFormattingButtons), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IsUnderlineChecked"/> <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty IsUnderlineCheckedProperty =
            DependencyProperty.Register("IsUnderlineChecked", typeof(bool?),
            typeof(RichTextBoxFormattingButtons), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="HasFocusedButton"/> <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty HasFocusedButtonProperty =
            DependencyProperty.Register("HasFocusedButton", typeof(bool), typeof(RichTextBoxFormattingButtons), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="SelectedHighlight"/> <see cref="DependencyProperty"/>.
        /// </summary>
        public static readonly DependencyProperty SelectedHighlightProperty =
            DependencyProperty.Register(nameof(SelectedHighlight), typeof(WordColors),
                typeof(RichTextBoxFormattingButtons), new PropertyMetadata(WordColors.Yellow));

        /// <summary>
        /// Identifies the <see cref="ToggleSuperscriptClick"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ToggleSuperscriptClickEvent =
            EventManager.RegisterRoutedEvent("ToggleSuperscriptClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(RichTextBoxFormattingButtons));

        /// <summary>
        /// Identifies the <see cref="ToggleSubscriptClick"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ToggleSubscriptClickEvent =
            EventManager.RegisterRoutedEvent("ToggleSubscriptClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(RichTextBoxFormattingButtons));

        /// <summary>
        /// Identifies the <see cref="ToggleBoldClick"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ToggleBoldClickEvent =
            EventManager.RegisterRoutedEvent("ToggleBoldClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(RichTextBoxFormattingButtons));

        /// <summary>
        /// Identifies the <see cref="ToggleItalicClick"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ToggleItalicClickEvent =
            EventManager.RegisterRoutedEvent("ToggleItalicClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(RichTextBoxFormattingButtons));

        /// <summary>
        /// Identifies the <see cref="ToggleUnderlineClick"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ToggleUnderlineClickEvent =
            EventManager.RegisterRoutedEvent("ToggleUnderlineClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(RichTextBoxFormattingButtons));

        /// <summary>
        /// Identifies the <see cref="ButtonGotFocus"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ButtonGotFocusEvent =
            EventManager.RegisterRoutedEvent("ButtonGotFocus", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(RichTextBoxFormattingButtons));

        /// <summary>
        /// Identifies the <see cref="ButtonLostFocus"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ButtonLostFocusEvent =
            EventManager.RegisterRoutedEvent("ButtonLostFocus", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(RichTextBoxFormattingButtons));

        /// <summary>
        /// Identifies the <see cref="InsertSymbolClick"/> routed event.
        /// </summary>
        public static readonly RoutedEvent InsertSymbolClickEvent =
            EventManager.RegisterRoutedEvent("InsertSymbolClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(RichTextBoxFormattingButtons));

        /// <summary>
        /// Identifies the <see cref="InsertSpaceClick"/> routed event.
        /// </summary>
        public static readonly RoutedEvent InsertSpaceClickEvent =
            EventManager.RegisterRoutedEvent("InsertSpaceClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(RichTextBoxFormattingButtons));

        /// <summary>
        /// Identifies the <see cref="InsertHyphenClick"/> routed event.
        /// </summary>
        public static readonly RoutedEvent InsertHyphenClickEvent =
            EventManager.RegisterRoutedEvent("InsertHyphenClick", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(RichTextBoxFormattingButtons));
        /// <summary>
        /// Identifies the <see cref="HighlightSelectionChanged"/> <see cref="RoutedEvent"/>.
        /// </summary>
        public static readonly RoutedEvent HighlightSelectionChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(HighlightSelectionChanged), RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(RichTextBoxFormattingButtons));
        /// <summary>
        /// Identifies the <see cref="SetHighlightClick"/> <see cref="RoutedEvent"/>.
        /// </summary>
        public static readonly RoutedEvent SetHighlightClickEvent =
            EventManager.RegisterRoutedEvent(nameof(SetHighlightClick), RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(RichTextBoxFormattingButtons));

        /// <summary>
        /// Points the default style lookup at this type, so the theme template must be keyed on
        /// RichTextBoxFormattingButtons or no parts are found.
        /// </summary>
        static RichTextBoxFormattingButtons()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RichTextBoxFormattingButtons),
                new FrameworkPropertyMetadata(typeof(RichTextBoxFormattingButtons)));
        }

        /// <summary>
        /// Gets or sets whether selection is formatted with bold.
        /// </summary>
        public bool? IsBoldChecked
        {
            get => (bool?)GetValue(IsBoldCheckedProperty);
            set => SetValue(IsBoldCheckedProperty, value);
        }

        /// <summary>
        /// Gets or sets whether selection is formatted with italic.
        /// </summary>
        public bool? IsItalicChecked
        {
            get => (bool?)GetValue(IsItalicCheckedProperty);
            set => SetValue(IsItalicCheckedProperty, value);
        }

        /// <summary>
        /// Gets or sets whether selection is formatted with underline.
        /// </summary>
        public bool? IsUnderlineChecked
        {
            get => (bool?)GetValue(IsUnderlineCheckedProperty);
            set => SetValue(IsUnderlineCheckedProperty, value);
        }

        /// <summary>
        /// Gets whether any button part has the focus.
        /// </summary>
        public bool HasFocusedButton
        {
            get => (bool)GetValue(HasFocusedButtonProperty);
            set => SetValue(HasFocusedButtonProperty, value);
        }

        /// <summary>
        /// Provides the selected value of subscript
        /// </summary>
        public bool? IsSubscriptChecked
        {
            get => (bool?)GetValue(IsSubscriptCheckedProperty);
            set => SetValue(IsSubscriptCheckedProperty, value);
        }

        /// <summary>
        /// Provides the selected value of superscript.
        /// </summary>
        public bool? IsSuperscriptChecked
        {
            get => (bool?)GetValue(IsSuperscriptCheckedProperty);
            set => SetValue(IsSuperscriptCheckedProperty, value);
        }
        /// <summary>
        /// The current value, Yellow by default, is also pushed into the combo box when the template is applied.
        /// </summary>
        public WordColors SelectedHighlight
        {
            get => (WordColors)GetValue(SelectedHighlightProperty);
            set => SetValue(SelectedHighlightProperty, value);
        }
        /// <summary>
        /// Occurs when the insert hyphen button is clicked.
        /// </summary>
        public event RoutedEventHandler InsertHyphenClick
        {
            add => AddHandler(InsertHyphenClickEvent, value);
            remove => RemoveHandler(InsertHyphenClickEvent, value);
        }

        /// <summary>
        /// Occurs when the insert space button is clicked.
        /// </summary>
        public event RoutedEventHandler InsertSpaceClick
        {
            add => AddHandler(InsertSpaceClickEvent, value);
            remove => RemoveHandler(InsertSpaceClickEvent, value);
        }

        /// <summary>
        /// Occurs when the toggle bold button is clicked.
        /// </summary>
        public event RoutedEventHandler ToggleBoldClick
        {
            add => AddHandler(ToggleBoldClickEvent, value);
            remove => RemoveHandler(ToggleBoldClickEvent, value);
        }

        /// <summary>
        /// Occurs when the toggle italic button is clicked.
        /// </summary>
        public event RoutedEventHandler ToggleItalicClick
        {
            add => AddHandler(ToggleItalicClickEvent, value);
            remove => RemoveHandler(ToggleItalicClickEvent, value);
        }

        /// <summary>
        /// Occurs when the toggle underline button is clicked.
        /// </summary>
        public event RoutedEventHandler ToggleUnderlineClick
        {
            add => AddHandler(ToggleUnderlineClickEvent, value);
            remove => RemoveHandler(ToggleUnderlineClickEvent, value);
        }

        /// <summary>
        /// Occurs when the insert symbol button is clicked.
        /// </summary>
        public event RoutedEventHandler InsertSymbolClick
        {
            add => AddHandler(InsertSymbolClickEvent, value);
            remove => RemoveHandler(InsertSymbolClickEvent, value);
        }

        /// <summary>
        /// Occurs when a button is focused.
        /// </summary>
        public event RoutedEventHandler ButtonGotFocus
        {
            add => AddHandler(ButtonGotFocusEvent, value);
            remove => RemoveHandler(ButtonGotFocusEvent, value);
        }

        /// <summary>
        /// Occurs when a button has lost the focus.
        /// </summary>
        public event RoutedEventHandler ButtonLostFocus
        {
            add => AddHandler(ButtonLostFocusEvent, value);
            remove => RemoveHandler(ButtonLostFocusEvent, value);
        }

        /// <summary>
        /// Occurs when the toggle superscript button is clicked.
        /// </summary>
        public event RoutedEventHandler ToggleSuperscriptClick
        {
            add => AddHandler(ToggleSuperscriptClickEvent, value);
            remove => RemoveHandler(ToggleSuperscriptClickEvent, value);
        }
        /// <summary>
        /// Occurs when text selection changes for highlight
        /// </summary>
        public event RoutedEventHandler HighlightSelectionChanged
        {
            add => AddHandler(HighlightSelectionChangedEvent, value);
            remove => RemoveHandler(HighlightSelectionChangedEvent, value);
        }
        /// <summary>
        /// Occurs when selection change for set highlight
        /// </summary>
        public event RoutedEventHandler SetHighlightClick
        {
            add => AddHandler(SetHighlightClickEvent, value);
            remove => RemoveHandler(SetHighlightClickEvent, value);
        }
        /// <summary>
        /// Occurs when the toggle subscript button is clicked.
        /// </summary>
        public event RoutedEventHandler ToggleSubscriptClick
        {
            add => AddHandler(ToggleSubscriptClickEvent, value);
            remove => RemoveHandler(ToggleSubscriptClickEvent, value);
        }

        /// <summary>
        /// Apply the control template and gather its parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Parts are looked up again on every template application, so a new template gets
            // fresh handlers and bindings.
            base.OnApplyTemplate();

            // Each toggle button's IsChecked is bound two-way to the matching property, so a host
            // can set the checked state from the current selection.
            BindToggleButton(ToggleSubscriptButtonPartName, ToggleSubscriptClickEvent, IsSubscriptCheckedProperty);
            BindToggleButton(ToggleSuperscriptButtonPartName, ToggleSuperscriptClickEvent, IsSuperscriptCheckedProperty);
            BindToggleButton(ToggleUnderlineButtonPartName, ToggleUnderlineClickEvent, IsUnderlineCheckedProperty);
            BindToggleButton(ToggleItalicButtonPartName, ToggleItalicClickEvent, IsItalicCheckedProperty);
            BindToggleButton(ToggleBoldButtonPartName, ToggleBoldClickEvent, IsBoldCheckedProperty);

            BindButton(InsertSymbolButtonPartName, InsertSymbolClickEvent);
            BindButton(InsertSpaceButtonPartName, InsertSpaceClickEvent);
            BindButton(InsertHyphenButtonPartName, InsertHyphenClickEvent);

            // The combo box is bound before the highlight button so that the button's Tag follows
            // the selection from the first change.
            BindComboBox(HighlightComboBoxPartName, HighlightButtonPartName, HighlightSelectionChangedEvent, SelectedHighlightProperty);
            BindButton(HighlightButtonPartName, SetHighlightClickEvent);

        }

        /// <summary>
        /// Either part may be absent: without the combo box nothing is wired, and without the
        /// button only its Tag update is skipped.
        /// </summary>
        private void BindComboBox(string comboBoxPartName, string buttonPartName,
            RoutedEvent selectionChangedEvent, DependencyProperty selectedHighlightProperty)
        {
            var comboBox = GetTemplateChild(comboBoxPartName) as ComboBox;
            var button = GetTemplateChild(buttonPartName) as Button;
            if (comboBox != null)
            {
                // Starts the combo box on the current SelectedHighlight value, which is Yellow
                // unless the host has set another colour.
                comboBox.SelectedValue = GetValue(selectedHighlightProperty);
                comboBox.SelectionChanged += (sender, args) =>
                {
                    // The event is raised before the button Tag is updated, so a handler reading
                    // the Tag at that point sees the previous colour.
                    RaiseEvent(selectionChangedEvent);
                    if (button != null)
                    {
                        // The cast throws if SelectedValue is null or not a WordColors, so every
                        // item in the combo box must supply one.
                        button.Tag = (WordColors)comboBox.SelectedValue;
                    }
                };
                // The binding's source is the combo box, so a value set on SelectedHighlight is
                // written back into its SelectedValue.
                SetSelectedHighlightBinding(selectedHighlightProperty, comboBox);
            }
        }

        /// <summary>
        /// A missing or wrongly typed part is ignored, and its click event is then never raised.
        /// </summary>
        private void BindButton(string partName, RoutedEvent clickEvent)
        {
            var button = GetTemplateChild(partName) as Button;
            if (button != null)
            {
                // Each click raises a new bubbling routed event with this control as its source,
                // so hosts can handle it further up the tree.
                button.Click += (sender, args) => RaiseEvent(clickEvent);
            }
        }

        /// <summary>
        /// The part must be a ToggleButton; a plain Button under this name is treated as missing.
        /// </summary>
        private void BindToggleButton(string partName, RoutedEvent clickEvent, DependencyProperty isCheckedProperty)
        {
            var button = GetTemplateChild(partName) as ToggleButton;
            if (button != null)
            {
                button.Click += (sender, args) => RaiseEvent(clickEvent);
                SetIsCheckedBinding(isCheckedProperty, button);
            }
        }

        /// <summary>
        /// Wraps the routed event in arguments whose source is this control and not the inner
        /// button.
        /// </summary>
        private void RaiseEvent(RoutedEvent routedEvent)
        {
            RaiseEvent(new RoutedEventArgs(routedEvent, this));
        }

        private void SetIsCheckedBinding(DependencyProperty dependencyProperty, ToggleButton toggleButton)
        {
            // The binding sits on this control with the button as its source, so SetValue on the
            // Is...Checked property updates the button's IsChecked as well.
            var binding = new System.Windows.Data.Binding("IsChecked")
            {
                Source = toggleButton,
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            };

            SetBinding(dependencyProperty, binding);
        }
        private void SetSelectedHighlightBinding(DependencyProperty dependencyProperty, ComboBox comboBox)
        {
            var binding = new System.Windows.Data.Binding("SelectedValue")
            {
                Source = comboBox,
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            };

            SetBinding(dependencyProperty, binding);
        }
    }
}
