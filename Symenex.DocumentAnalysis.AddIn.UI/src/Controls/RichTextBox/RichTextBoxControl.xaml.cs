/*
 * Hosts a WPF rich text editor whose content stays in sync with WordML run strings and with an
 * external formatting button panel. Each TextChanged event goes through
 * RichTextBoxText_TextChanged. It flattens every paragraph into copied runs with RunsTree and
 * truncates them at MaxAllowedCharacters. It then converts each paragraph to a WordML string,
 * rebuilds the document from the copies, restores the selection and publishes WordMlRuns. Setting
 * WordMlRun or WordMlRuns from outside regenerates the document, and the two properties mirror
 * each other. Paste, symbol insertion and the panel's toggle buttons all write into Selection, and
 * the support flags decide which run properties survive a rebuild.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.Controls.RichTextBox
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using Extensions;
    using UI.ValueConverters;
    using WordUtilities;
    using RichTextBox = System.Windows.Controls.RichTextBox;

    /// <summary>
    /// Rich text box used for phrase collection UI section tags
    /// </summary>
    /// <seealso cref="System.Windows.Controls.RichTextBox" />
    public class RichTextBoxControl : RichTextBox
    {
        /// <summary>
        /// One entry per toggleable formatting, pairing the formatter that applies it with the
        /// copier that carries it through a rebuild, plus the panel property, click event and
        /// support property it is tied to.
        /// </summary>
        private readonly ICollection<Formatting> _formattings;

        /// <summary>
        /// True while RichTextBoxText_TextChanged rebuilds the document. It stops the rebuild's own
        /// edits from re-entering the handler, and it stops the WordMlRuns assignment at the end of
        /// the handler from regenerating the document.
        /// </summary>
        private bool _isTextChangedBeingHandled;
        /// <summary>
        /// Set by PreviewTextInput and cleared at the end of the next TextChanged, so only typed
        /// input gets the default font family applied.
        /// </summary>
        private bool _isTextInput;
        /// <summary>
        /// Breaks the loop between the WordMlRun and WordMlRuns change callbacks, which each set
        /// the other property.
        /// </summary>
        private bool _isWordMlRunsChanging;

        public RichTextBoxControl()
        {
            // A single copier instance is shared by subscript and superscript, so the Union in
            // GetCopiers keeps it only once when both are supported.
            var copier = new BaselineAlignmentCopier();

            this._formattings = new Collection<Formatting>
            {
                new Formatting(this, new SubscriptFormatter(), copier, RichTextBoxFormattingButtons.IsSubscriptCheckedProperty, RichTextBoxFormattingButtons.ToggleSubscriptClickEvent, IsSubscriptSupportedProperty),
                new Formatting(this, new SuperscriptFormatter(), copier, RichTextBoxFormattingButtons.IsSuperscriptCheckedProperty, RichTextBoxFormattingButtons.ToggleSuperscriptClickEvent, IsSuperscriptSupportedProperty),
                new Formatting(this, new UnderlineFormatter(), new UnderlineCopier(), RichTextBoxFormattingButtons.IsUnderlineCheckedProperty, RichTextBoxFormattingButtons.ToggleUnderlineClickEvent, IsUnderlineSupportedProperty),
                new Formatting(this, new ItalicFormatter(), new ItalicCopier(), RichTextBoxFormattingButtons.IsItalicCheckedProperty, RichTextBoxFormattingButtons.ToggleItalicClickEvent, IsItalicSupportedProperty),
                new Formatting(this, new BoldFormatter(), new BoldCopier(), RichTextBoxFormattingButtons.IsBoldCheckedProperty, RichTextBoxFormattingButtons.ToggleBoldClickEvent, IsBoldSupportedProperty),
            };

            // These handlers run for the control's whole lifetime. The paste handler is different:
            // it is attached only between Loaded and Unloaded.
            this.TextChanged += this.RichTextBoxText_TextChanged;
            this.KeyDown += this.RichTextBoxText_KeyDown;
            this.GotFocus += this.RichTextBoxText_GotFocus;
            this.LostFocus += this.RichTextBoxText_LostFocus;
            this.SelectionChanged += this.RichTextBoxText_SelectionChanged;
            this.PreviewTextInput += this.RichTextBoxText_PreviewTextInput;
            this.Loaded += this.OnLoaded;
            this.Unloaded += this.OnUnloaded;

            // ReSharper disable once UseObjectOrCollectionInitializer
            var keyBinding = new KeyBinding(new DelegateCommand(this.OpenSymbolsDialog), Key.S, ModifierKeys.Control);
            // Ctrl+S opens the same symbols dialog as the panel's insert-symbol button.
            this.InputBindings.Add(keyBinding);
        }

        /// <summary>
        /// Coerced so that zero or negative limits mean no limit.
        /// </summary>
        public static readonly DependencyProperty MaxAllowedCharactersProperty =
            DependencyProperty.Register("MaxAllowedCharacters", typeof(int), typeof(RichTextBoxControl),
                new FrameworkPropertyMetadata(int.MaxValue)
                {
                    CoerceValueCallback = MaxAllowedCharactersCoerceValueCallback
                });

        public static readonly DependencyProperty IsWatermarkVisibleProperty =
            DependencyProperty.Register("IsWatermarkVisible", typeof(bool), typeof(RichTextBoxControl), new PropertyMetadata(false));

        public static readonly DependencyProperty FormattingPanelProperty =
            DependencyProperty.Register("FormattingPanel", typeof(RichTextBoxFormattingButtons), typeof(RichTextBoxControl), new PropertyMetadata(default(RichTextBoxFormattingButtons), FormattingPanelPropertyChangedCallback));

        public static readonly DependencyProperty WordDocumentProperty =
            DependencyProperty.Register("WordDocument", typeof(Microsoft.Office.Interop.Word.Document), typeof(RichTextBoxControl), new PropertyMetadata(null));

        /// <summary>
        /// Underline, italic and bold default to unsupported, and a change is mirrored to the panel
        /// by SetIsSupported.
        /// </summary>
        public static readonly DependencyProperty IsUnderlineSupportedProperty = 
            DependencyProperty.Register("IsUnderlineSupported", typeof(bool), typeof(RichTextBoxControl), new PropertyMetadata(false, PropertyChangedCallback_IsUnderlineSupported));

        public static readonly DependencyProperty IsItalicSupportedProperty =
            DependencyProperty.Register("IsItalicSupported", typeof(bool), typeof(RichTextBoxControl), new PropertyMetadata(false, PropertyChangedCallback_IsItalicSupported));

        /// <summary>
        /// Subscript and superscript default to supported and have no change callback, so a change
        /// only takes effect at the next rebuild through GetCopiers and is not pushed to the panel.
        /// </summary>
        public static readonly DependencyProperty IsSubscriptSupportedProperty =
            DependencyProperty.Register("IsSubscriptSupported", typeof(bool), typeof(RichTextBoxControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsSuperscriptSupportedProperty =
            DependencyProperty.Register("IsSuperscriptSupported", typeof(bool), typeof(RichTextBoxControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsBoldSupportedProperty =
            DependencyProperty.Register("IsBoldSupported", typeof(bool), typeof(RichTextBoxControl), new PropertyMetadata(false, PropertyChangedCallback_IsBoldSupported));

        /// <summary>
        /// Toggling highlight support only forces a rebuild, so that HighlightCopier is added to or
        /// dropped from the copier set.
        /// </summary>
        public static readonly DependencyProperty IsHighlightSupportedProperty =
            DependencyProperty.Register("IsHighlightSupported", typeof(bool), typeof(RichTextBoxControl), new PropertyMetadata(false, PropertyChangedCallback_IsHighlightSupported));

        /// <summary>
        /// When false, only the first paragraph survives a rebuild.
        /// </summary>
        public static readonly DependencyProperty IsMultilineProperty =
            DependencyProperty.Register("IsMultiline", typeof(bool), typeof(RichTextBoxControl), new PropertyMetadata(false));

        /// <summary>
        /// Passed on to ConvertFlowDocToWordMlRuns for every paragraph.
        /// </summary>
        public static readonly DependencyProperty IsTrimmingLeadingSpacesEnabledProperty =
            DependencyProperty.Register("IsTrimmingLeadingSpacesEnabled", typeof(bool), typeof(RichTextBoxControl), new PropertyMetadata(true));

        /// <summary>
        /// One WordML string per paragraph. The default is an empty collection, and the validator
        /// rejects any value that is not a ReadOnlyCollection&lt;string&gt;, including null.
        /// </summary>
        public static readonly DependencyProperty WordMlRunsProperty =
            DependencyProperty.Register("WordMlRuns", typeof(ReadOnlyCollection<string>), typeof(RichTextBoxControl),
                new FrameworkPropertyMetadata(new ReadOnlyCollection<string>(new List<string>()), WordMlRunsPropertyChanged)
                {
                    // Two-way by default, so each rebuild in RichTextBoxText_TextChanged flows
                    // back to a bound source without needing an explicit binding mode.
                    BindsTwoWayByDefault = true
                },
                ValidateWordMlRuns);

        /// <summary>
        /// Single-string view of WordMlRuns. Reading it gives the first paragraph's run, and
        /// writing it replaces WordMlRuns with a one-element or empty list.
        /// </summary>
        public static readonly DependencyProperty WordMlRunProperty =
            DependencyProperty.Register("WordMlRun", typeof(string), typeof(RichTextBoxControl),
                new FrameworkPropertyMetadata(null, WordMlRunPropertyChanged)
                {
                    BindsTwoWayByDefault = true
                });

        public string WordMlRun
        {
            get { return (string)this.GetValue(WordMlRunProperty); }
            set { this.SetValue(WordMlRunProperty, value); }
        }

        public ReadOnlyCollection<string> WordMlRuns
        {
            get { return (ReadOnlyCollection<string>)this.GetValue(WordMlRunsProperty); }
            set { this.SetValue(WordMlRunsProperty, value); }
        }

        public bool IsMultiline
        {
            get { return (bool)this.GetValue(IsMultilineProperty); }
            set { this.SetValue(IsMultilineProperty, value); }
        }

        public bool IsTrimmingLeadingSpacesEnabled
        {
            get { return (bool)this.GetValue(IsTrimmingLeadingSpacesEnabledProperty); }
            set { this.SetValue(IsTrimmingLeadingSpacesEnabledProperty, value); }
        }

        public bool IsBoldSupported
        {
            get { return (bool)this.GetValue(IsBoldSupportedProperty); }
            set { this.SetValue(IsBoldSupportedProperty, value); }
        }

        public bool IsSuperscriptSupported
        {
            get { return (bool)this.GetValue(IsSuperscriptSupportedProperty); }
            set { this.SetValue(IsSuperscriptSupportedProperty, value); }
        }

        public bool IsSubscriptSupported
        {
            get { return (bool)this.GetValue(IsSubscriptSupportedProperty); }
            set { this.SetValue(IsSubscriptSupportedProperty, value); }
        }

        public bool IsItalicSupported
        {
            get { return (bool)GetValue(IsItalicSupportedProperty); }
            set { SetValue(IsItalicSupportedProperty, value); }
        }

        public bool IsUnderlineSupported
        {
            get { return (bool)this.GetValue(IsUnderlineSupportedProperty); }
            set { this.SetValue(IsUnderlineSupportedProperty, value); }
        }

        public bool IsHighlightSupported
        {
            get { return (bool)this.GetValue(IsHighlightSupportedProperty); }
            set { this.SetValue(IsHighlightSupportedProperty, value); }
        }

        public Microsoft.Office.Interop.Word.Document WordDocument
        {
            get { return (Microsoft.Office.Interop.Word.Document)GetValue(WordDocumentProperty); }
            set { SetValue(WordDocumentProperty, value); }
        }

        public RichTextBoxFormattingButtons FormattingPanel
        {
            get { return (RichTextBoxFormattingButtons)this.GetValue(FormattingPanelProperty); }
            set { this.SetValue(FormattingPanelProperty, value); }
        }

        public bool IsWatermarkVisible
        {
            get { return (bool)GetValue(IsWatermarkVisibleProperty); }
            set { SetValue(IsWatermarkVisibleProperty, value); }
        }

        /// <summary>
        /// Set to true by every rebuild that happens while WasFirstLoad is true; this control never
        /// clears either flag.
        /// </summary>
        public bool WasChangeAfterFirstLoad { get; set; }

        /// <summary>
        /// Only read here, as the condition for marking WasChangeAfterFirstLoad.
        /// </summary>
        public bool WasFirstLoad { get; set; }

        public int MaxAllowedCharacters
        {
            get { return (int)this.GetValue(MaxAllowedCharactersProperty); }
            set { this.SetValue(MaxAllowedCharactersProperty, value); }
        }

        /// <summary>
        /// Maps any limit of zero or below to int.MaxValue. For example, -3 becomes int.MaxValue,
        /// while 40 stays 40.
        /// </summary>
        public static object MaxAllowedCharactersCoerceValueCallback(DependencyObject d, object baseValue)
        {
            return (int)baseValue <= 0 ? int.MaxValue : baseValue;
        }

        /// <summary>
        /// Detaches the paste interceptor so the command manager no longer calls into a control
        /// that is out of the tree.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            CommandManager.RemovePreviewExecutedHandler(this, this.OnPaste);
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // A preview handler runs before the RichTextBox's own Paste handling, so OnPaste can
            // replace it. It sees every executed command, which is why OnPaste filters.
            CommandManager.AddPreviewExecutedHandler(this, this.OnPaste);
        }

        /// <summary>
        /// Callback handling paste operation
        /// </summary>
        /// <param name="sender">source control</param>
        /// <param name="executedRoutedEventArgs">Event arguments</param>
        private void OnPaste(object sender, ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            // Any other command passes through untouched and keeps its built-in behaviour.
            if (executedRoutedEventArgs.Command != ApplicationCommands.Paste)
            {
                return;
            }

            // RTF is tried first so formatting is kept, and plain text is the fallback when the
            // clipboard holds no RTF string.
            if (!this.PasteRtf())
            {
                this.PasteText();
            }

            // Marking it handled keeps the built-in paste from inserting the content a second
            // time.
            executedRoutedEventArgs.Handled = true;
        }

        /// <summary>
        /// Pastes RTF content to document
        /// </summary>
        private bool PasteRtf()
        {
            // A missing or non-string RTF entry makes this return false, which sends OnPaste to
            // the plain-text path.
            var xaml = Clipboard.GetData(DataFormats.Rtf) as string;
            if (xaml == null)
            {
                return false;
            }

            // Construct a flow document for the clipboard content 
            var flowDocument = new FlowDocument();

            // The RTF is parsed into a detached FlowDocument first, so only the converted content,
            // not the raw stream, reaches the editor's selection.
            using (var xamlStream = xaml.ToStream())
            {
                // Construct a text range from the flow document 
                var textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
                // Load the textrange with the contents of the RTF clipboard data 
                textRange.Load(xamlStream, DataFormats.Rtf);

                this.CopyIntoSelection(flowDocument);
                return true;
            }
        }

        /// <summary>
        /// Pastes plain text to document
        /// </summary>
        private void PasteText()
        {
            // The whole clipboard text becomes one run in one paragraph, carrying the default font
            // family, so line breaks in it are not split into paragraphs here.
            var flowDocument = new FlowDocument(new Paragraph(new Run(Clipboard.GetText())
            {
                FontFamily = RichTextHelpers.GetDefaultFontFamily()
            }));
            this.CopyIntoSelection(flowDocument);
        }

        /// <summary>
        /// Copies a detached document into the current selection, replacing whatever was selected.
        /// It goes through a XamlPackage round-trip because content cannot be moved directly
        /// between two FlowDocuments.
        /// </summary>
        private void CopyIntoSelection(FlowDocument flowDocument)
        {
            // Calculate content bounds respecting IsTrimmingLeadingSpacesEnabled option.
            var startOfContent = flowDocument.ContentStart;
            var endOfContent = flowDocument.ContentEnd;
            // For an empty document the bounds stay at the document's own start and end. Otherwise
            // they narrow to the first and last block's content.
            if (flowDocument.Blocks.FirstBlock != null)
            {
                startOfContent = flowDocument.Blocks.FirstBlock.ContentStart;
            }

            if (flowDocument.Blocks.LastBlock != null)
            {
                endOfContent = flowDocument.Blocks.LastBlock.ContentEnd;
            }
            
            using (var fileStream = new MemoryStream())
            {
                // get the text range contents of the pasted document 
                var textRange = new TextRange(startOfContent, endOfContent);

                // save the contents of the textrange to the stream 
                textRange.Save(fileStream, DataFormats.XamlPackage);

                // Save leaves the stream positioned at its end, so without rewinding, Load would
                // read nothing.
                fileStream.Seek(0, System.IO.SeekOrigin.Begin);

                // load the stream into the selection 
                this.Selection.Load(fileStream, DataFormats.XamlPackage);

                // Place the cursor at the end; otherwise we get exceptions.
                this.Selection.Select(this.Selection.End, this.Selection.End);
            }
        }

        /// <summary>
        /// Rejects null and any other type as a WordMlRuns value.
        /// </summary>
        private static bool ValidateWordMlRuns(object value)
        {
            return value is ReadOnlyCollection<string>;
        }

        /// <summary>
        /// Mirrors an external WordMlRuns change into WordMlRun and regenerates the document.
        /// Example: a value of ["a","b"] sets WordMlRun to "a", while an empty list sets it to
        /// null.
        /// </summary>
        private static void WordMlRunsPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var richTextBox = (RichTextBoxControl)dependencyObject;
            if (richTextBox._isWordMlRunsChanging)
            {
                return;
            }

            richTextBox._isWordMlRunsChanging = true;

            // Setting WordMlRun here fires WordMlRunPropertyChanged, which returns at once because
            // the guard flag is already set.
            richTextBox.WordMlRun = richTextBox.WordMlRuns.Any() ? richTextBox.WordMlRuns.First() : null;
            richTextBox.UpdateDocumentIfWordMlRunChangeIsExternal();

            richTextBox._isWordMlRunsChanging = false;
        }

        /// <summary>
        /// Replaces the whole document with one converted from WordMlRuns and puts the caret at its
        /// end. It is skipped while the TextChanged rebuild is the source of the change, since that
        /// rebuild has already produced the document.
        /// </summary>
        private void UpdateDocumentIfWordMlRunChangeIsExternal()
        {
            // If update is another control's response to our update, we shouldn't regenerate document.
            if (!this._isTextChangedBeingHandled)
            {
                this.Document = WordUtilities.WordProcessor.ConvertWordMLRunsToFlowDoc(this.WordMlRuns);
                this.Selection.Select(this.Document.ContentEnd, this.Document.ContentEnd);
            }
        }

        /// <summary>
        /// Inverse of WordMlRunsPropertyChanged. A non-null string becomes a one-element
        /// WordMlRuns, null becomes an empty list, and then the document is regenerated.
        /// </summary>
        private static void WordMlRunPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var richTextBox = (RichTextBoxControl)dependencyObject;
            if (richTextBox._isWordMlRunsChanging)
            {
                return;
            }

            richTextBox._isWordMlRunsChanging = true;

            if (richTextBox.WordMlRun != null)
            {
                richTextBox.WordMlRuns = new ReadOnlyCollection<string>(new List<string> { richTextBox.WordMlRun });
            }
            else
            {
                richTextBox.WordMlRuns = new ReadOnlyCollection<string>(new List<string>());
            }

            richTextBox.UpdateDocumentIfWordMlRunChangeIsExternal();

            richTextBox._isWordMlRunsChanging = false;
        }

        /// <summary>
        /// Moves every subscription from the old panel to the new one, so a replaced panel stops
        /// driving this control. Per-formatting clicks are routed events keyed by each Formatting's
        /// ButtonClickEvent.
        /// </summary>
        private static void FormattingPanelPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var richTextBox = (RichTextBoxControl)dependencyObject;
            if (dependencyPropertyChangedEventArgs.OldValue is RichTextBoxFormattingButtons richTextBoxTextFormattingButtons)
            {
                foreach (var formatting in richTextBox._formattings)
                {
                    // A new delegate over the same instance method and target compares equal, so
                    // RemoveHandler detaches the handler added earlier.
                    richTextBoxTextFormattingButtons.RemoveHandler(formatting.ButtonClickEvent, new RoutedEventHandler(formatting.OnFormattingPanelButtonClick));
                }

                richTextBoxTextFormattingButtons.ButtonGotFocus -= richTextBox.OnFormattingButtonChangedFocus;
                richTextBoxTextFormattingButtons.ButtonLostFocus -= richTextBox.OnFormattingButtonChangedFocus;
                richTextBoxTextFormattingButtons.InsertSymbolClick -= richTextBox.OnFormattingPanelInsertSymbolClick;
                richTextBoxTextFormattingButtons.InsertSpaceClick -= richTextBox.OnFormattingPanelInsertSpaceClick;
                richTextBoxTextFormattingButtons.InsertHyphenClick -= richTextBox.OnFormattingPanelInsertHyphenClick;
                richTextBoxTextFormattingButtons.HighlightSelectionChanged -= richTextBox.OnFormattingPanelHighlightSelectionChanged;
                richTextBoxTextFormattingButtons.SetHighlightClick -= richTextBox.OnFormattingPanelSetHighlightClick;
            }

            if (dependencyPropertyChangedEventArgs.NewValue is RichTextBoxFormattingButtons richTextBoxFormattingButtons)
            {
                foreach (var formatting in richTextBox._formattings)
                {
                    richTextBoxFormattingButtons.AddHandler(formatting.ButtonClickEvent, new RoutedEventHandler(formatting.OnFormattingPanelButtonClick));
                }

                richTextBoxFormattingButtons.ButtonGotFocus += richTextBox.OnFormattingButtonChangedFocus;
                richTextBoxFormattingButtons.ButtonLostFocus += richTextBox.OnFormattingButtonChangedFocus;
                richTextBoxFormattingButtons.InsertSymbolClick += richTextBox.OnFormattingPanelInsertSymbolClick;
                richTextBoxFormattingButtons.InsertSpaceClick += richTextBox.OnFormattingPanelInsertSpaceClick;
                richTextBoxFormattingButtons.InsertHyphenClick += richTextBox.OnFormattingPanelInsertHyphenClick;
                richTextBoxFormattingButtons.HighlightSelectionChanged += richTextBox.OnFormattingPanelHighlightSelectionChanged;
                richTextBoxFormattingButtons.SetHighlightClick += richTextBox.OnFormattingPanelSetHighlightClick;
            }
        }

        /// <summary>
        /// Both the set-highlight button and a change of highlight choice apply the panel's current
        /// SelectedHighlight to the selection at once.
        /// </summary>
        private void OnFormattingPanelSetHighlightClick(object sender, RoutedEventArgs e)
        {
            this.SetSelectionHighlight(e.Source as RichTextBoxFormattingButtons);
        }

        private void OnFormattingPanelHighlightSelectionChanged(object sender, RoutedEventArgs e)
        {
            this.SetSelectionHighlight(e.Source as RichTextBoxFormattingButtons);
        }

        /// <summary>
        /// Does nothing when the event source is not a RichTextBoxFormattingButtons, because
        /// e.Source is cast with as and null is ignored.
        /// </summary>
        private void SetSelectionHighlight(RichTextBoxFormattingButtons richTextBoxFormattingButtons)
        {
            if (richTextBoxFormattingButtons != null)
            {
                // The highlight is stored as the run background, which HighlightCopier carries
                // through rebuilds when highlight is supported.
                Selection.ApplyPropertyValue(TextElement.BackgroundProperty, WordColorToSolidBrushConverter.GetBrush(richTextBoxFormattingButtons.SelectedHighlight, false));
            }
        }

        private void OnFormattingPanelInsertHyphenClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Inserts the hyphen character in the literal using the non-breaking symbols font.
            // InsertString skips applying that font explicitly.
            this.InsertString("‑", RichTextHelpers.GetNonBreakingSymbolsFontFamily());
        }

        private void OnFormattingPanelInsertSpaceClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Inserts a no-break space (U+00A0) in the non-breaking symbols font.
            this.InsertString("\u00A0", RichTextHelpers.GetNonBreakingSymbolsFontFamily());
        }

        private void OnFormattingPanelInsertSymbolClick(object sender, RoutedEventArgs routedEventArgs)
        {
            this.OpenSymbolsDialog();
        }

        /// <summary>
        /// Modal dialog. Only an explicit true result inserts the chosen symbol; false or null
        /// leaves the text unchanged.
        /// </summary>
        private void OpenSymbolsDialog()
        {
            var insertSymbolDialog = new InsertSymbolDialog(this.WordDocument);

            if (insertSymbolDialog.ShowDialog() == true)
            {
                this.InsertString(insertSymbolDialog.SelectedSymbol, insertSymbolDialog.SelectedFontFamily);
            }
        }

        /// <summary>
        /// Replaces the selection with str and makes the new text match the panel's toggle states.
        /// It then collapses the caret after it and refocuses the editor.
        /// </summary>
        private void InsertString(string str, FontFamily font)
        {
            // The button states are captured before the text is replaced. Selection changes go
            // through SetFormattingButtonsState, which would overwrite them with the new text's
            // own formatting. With no panel the dictionary is empty and no formatting is adjusted.
            var checkedButtons = this.FormattingPanel == null
                ? new Dictionary<Formatting, object>()
                : this._formattings.ToDictionary(x => x, x => this.FormattingPanel.GetValue(x.ButtonCheckedProperty));
            this.Selection.Text = str;
            // Fonts are compared by Source name. Text in the non-breaking symbols font is left
            // without an explicit font here and gets that font from the TextChanged symbol pass
            // instead.
            if (font.Source != RichTextHelpers.NonBreakingSymbolsFont)
            {
                this.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, font);
            }

            foreach (var checkedButton in checkedButtons)
            {
                var isApplied = checkedButton.Key.Formatter.IsApplied(this.Selection);
                // A formatting is toggled when its button state is null or disagrees with the
                // inserted text. Example: bold is checked (true) and the inserted text is not bold
                // (false), so bold is toggled on.
                if (checkedButton.Value == null || !checkedButton.Value.Equals(isApplied))
                {
                    checkedButton.Key.Formatter.Toggle(this.Selection);
                }
            }

            this.Selection.Select(this.Selection.End, this.Selection.End);
            this.Focus();
        }

        /// <summary>
        /// Focus moving between panel buttons can change whether the watermark should show, so
        /// focus changes in either direction re-evaluate it.
        /// </summary>
        private void OnFormattingButtonChangedFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            this.SetWatermarkVisibility();
        }

        private void RichTextBoxText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            this._isTextInput = true;
        }

        /// <summary>
        /// Sets watermark depending on focus and emptiness of rtb
        /// </summary>
        private void SetWatermarkVisibility()
        {
            // Whitespace counts as content here, so a box holding only spaces hides the watermark.
            // Example: empty text, not focused and no panel button focused gives true.
            var isVisible = this.IsRichTextBoxEmpty(false) && !this.IsFocused;

            if (this.FormattingPanel != null)
            {
                // Keeps the watermark hidden while the user is on a formatting button, even though
                // the text box itself has lost focus.
                isVisible = isVisible && !this.FormattingPanel.HasFocusedButton;
            }

            this.IsWatermarkVisible = isVisible;
        }

        /// <summary>
        /// Determines whether [is rich text box has empty text].
        /// </summary>
        public bool IsRichTextBoxEmpty(bool isCheckWhitespaces = true)
        {
            // This first test is to attempt to work around a bug in the (limited?
            // trimming ability provided by) the GetNextContextPosition method. Without
            // this test, if the value of this rtb is set to string.Empty, the test below
            // will return false. Admittedly this only happens momentarily when the textbox
            // is loading and not from user input.
            if (this.Document.Blocks.Count == 0)
            {
                return true;
            }

            // A document holding only an empty paragraph has a single insertion position. The
            // first position after the start then equals the last one before the end, which the
            // comparison below treats as empty.
            var startPointer = this.Document.ContentStart.GetNextInsertionPosition(LogicalDirection.Forward);
            var endPointer = this.Document.ContentEnd.GetNextInsertionPosition(LogicalDirection.Backward);

            if (endPointer != null && startPointer != null && startPointer.CompareTo(endPointer) == 0)
            {
                return true;
            }

            // When whitespace is checked, text such as three spaces counts as empty. With
            // isCheckWhitespaces false the method returns false for it.
            if (isCheckWhitespaces)
            {
                var textRange = new TextRange(this.Document.ContentStart, this.Document.ContentEnd);
                return string.IsNullOrWhiteSpace(textRange.Text);
            }

            return false;
        }

        /// <summary>
        /// Central synchronisation step. It fixes fonts and special symbols in the inserted text
        /// and rebuilds the document from copied runs, truncating at MaxAllowedCharacters. It
        /// restores the selection, updates the watermark and publishes the new WordMlRuns.
        /// </summary>
        private void RichTextBoxText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this._isTextChangedBeingHandled)
            {
                return;
            }
            this._isTextChangedBeingHandled = true;
        
            // Only a single change that came from typed input has its inserted range set to the
            // default font family. Pastes and programmatic edits keep their fonts.
            if (e.Changes.Count == 1 && this._isTextInput)
            {
                var changes = e.Changes.First();
                var insertRange = new TextRange(this.Document.ContentStart.GetPositionAtOffset(changes.Offset),
                    this.Document.ContentStart.GetPositionAtOffset(changes.Offset + changes.AddedLength));
                insertRange.ApplyPropertyValue(TextElement.FontFamilyProperty, RichTextHelpers.GetDefaultFontFamily());
            }

            // Walks each added character. Any character that is a key of NonBreakingSymbols is
            // replaced by its mapped value and put in the non-breaking symbols font.
            foreach (var changes in e.Changes)
            {
                for (var i = changes.Offset; i < changes.Offset + changes.AddedLength; i++)
                {
                    var currentChar = new TextRange(this.Document.ContentStart.GetPositionAtOffset(i), this.Document.ContentStart.GetPositionAtOffset(i + 1));
                    if (currentChar.Text.Any(RichTextHelpers.Constants.NonBreakingSymbols.ContainsKey))
                    {
                        foreach (var nonBreakingSymbol in RichTextHelpers.Constants.NonBreakingSymbols)
                        {
                            currentChar.Text = currentChar.Text.Replace(nonBreakingSymbol.Key, nonBreakingSymbol.Value);
                        }

                        currentChar.ApplyPropertyValue(TextElement.FontFamilyProperty, RichTextHelpers.GetNonBreakingSymbolsFontFamily());
                    }
                }
            }

            this._isTextInput = false;

            this.SetWatermarkVisibility();

            // A page width of 10000 with the horizontal scrollbar hidden lays the text out on wide
            // lines instead of wrapping it to the control's width.
            this.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            this.Document.PageWidth = 10000;

            // Copied runs that hold the selection start and end. A later paragraph only replaces
            // them when it contains the pointer itself.
            RichTextRun lastRichTextRun = null;
            RichTextRun selectionEnd = null;

            var blocks = this.Document.Blocks.OfType<Paragraph>().ToArray();

            var wordParagraphs = new List<Paragraph>();
            var wordmlRuns = new List<string>();

            // Shared across all paragraphs through RunsTree's ref parameter, so
            // MaxAllowedCharacters limits the whole text, not each paragraph.
            var textLength = 0;
            foreach (var block in blocks)
            {
                // Rebuilt for each paragraph, so the current support flags decide which run
                // properties survive the copy.
                var propertyCopiers = this.GetCopiers();
                var copiedRuns = this.RunsTree(block.Inlines, ref textLength, this.MaxAllowedCharacters, this.Selection.Start, this.Selection.End, propertyCopiers);
                var wordmlRun = WordUtilities.WordProcessor.ConvertFlowDocToWordMlRuns(copiedRuns, this.IsTrimmingLeadingSpacesEnabled);
                // A null conversion result adds no entry, so WordMlRuns can hold fewer strings
                // than there are paragraphs.
                if (wordmlRun != null)
                {
                    wordmlRuns.Add(wordmlRun);
                }
               
                var copiedParagraph = new Paragraph
                {
                    Margin = new Thickness(0)
                };

                foreach (var copiedRun in copiedRuns)
                {
                    copiedParagraph.Inlines.Add(copiedRun.Run);
                }

                // If there are only positions in the paragraph, we should still check them all plus one empty symbol after the paragraph.
                // There is no empty symbol before, so we shouldn't any check about it.
                if (copiedParagraph.Inlines.All(x => x.BaselineAlignment != BaselineAlignment.Baseline))
                {
                    // All returns true for an empty inline list too, so a paragraph emptied by
                    // truncation also receives the empty run.
                    copiedParagraph.Inlines.Add(string.Empty);
                }

                // We should add something empty after, since we need to append it after already passed inline elements in paragraph.
                lastRichTextRun = copiedRuns.FirstOrDefault(x => x.SelectionStartTextPointer != null) ?? lastRichTextRun;
                selectionEnd = copiedRuns.FirstOrDefault(x => x.SelectionEndTextPointer != null) ?? selectionEnd;

                wordParagraphs.Add(copiedParagraph);

                // In single-line mode the loop stops after the first paragraph, so the rebuilt
                // document drops every later paragraph.
                if (!this.IsMultiline)
                {
                    break;
                }
            }

            // Clearing and re-adding blocks raises TextChanged again, and that event is absorbed
            // by the _isTextChangedBeingHandled guard.
            this.Document.Blocks.Clear();

            foreach (var copiedParagraph in wordParagraphs)
            {
                this.Document.Blocks.Add(copiedParagraph);
            }

            // The selection is rebuilt from the run that held it, its recorded offset and its
            // logical direction. When no run held the selection, it goes to the document end.
            TextPointer selectionStartPointer;
            if (lastRichTextRun == null)
            {
                selectionStartPointer = this.Document.ContentEnd;
            }
            else
            {
                // Actually, AddOffset is a better solution, but it gains ~20 minutes compared to simple text calculations (not 20 minutes for each interval calculation of course, but it is a long time for us)
                selectionStartPointer = lastRichTextRun.Run.ElementStart.GetPositionAtOffset(lastRichTextRun.OffsetToSelectionStart, lastRichTextRun.DirectionStart);
            }
            
            TextPointer selectionEndPointer;
            if (selectionEnd == null)
            {
                selectionEndPointer = this.Document.ContentEnd;
            }
            else
            {
                // Actually, AddOffset is a better solution, but it gains ~20 minutes compared to simple text calculations (not 20 minutes for each interval calculation of course, but it is a long time for us)
                selectionEndPointer = selectionEnd.Run.ElementStart.GetPositionAtOffset(selectionEnd.OffsetToSelectionEnd, selectionEnd.DirectionEnd);
            }
            
            // GetPositionAtOffset can return null, for example when the offset passes the
            // truncated run, so both ends fall back to ContentEnd.
            this.Selection.Select(selectionStartPointer ?? this.Document.ContentEnd, selectionEndPointer ?? this.Document.ContentEnd);

            if (this.WasFirstLoad)
            {
                this.WasChangeAfterFirstLoad = true;
            }

            // Assigned while the guard flag is still true, so WordMlRunsPropertyChanged does not
            // regenerate the document that was just built. Resetting the flag before this line
            // would rebuild the document again.
            this.WordMlRuns = new ReadOnlyCollection<string>(wordmlRuns);

            this._isTextChangedBeingHandled = false;
        }

        /// <summary>
        /// The font copier is always included, HighlightCopier is added when highlight is
        /// supported, and each formatting contributes its copier when its IsSupported property is
        /// true. Example with the defaults, where only subscript and superscript are supported: the
        /// shared baseline copier plus FontCopier gives two copiers.
        /// </summary>
        private IList<IRunPropertyCopier> GetCopiers()
        {
            IEnumerable<IRunPropertyCopier> propertyCopiers = new IRunPropertyCopier[] { new FontCopier() };
            if (IsHighlightSupported)
            {
                propertyCopiers = propertyCopiers.Union(new IRunPropertyCopier[] { new HighlightCopier() });
            }

            return this._formattings.Where(formatting => (bool) this.GetValue(formatting.IsSupportedProperty)).Select(formatting => formatting.Copier).Union(propertyCopiers).Distinct().ToList();
        }

        private void RichTextBoxText_GotFocus(object sender, RoutedEventArgs e)
        {
            this.SetWatermarkVisibility();

            // We should do it because of possible bug in wpf https://stackoverflow.com/questions/8614133/richtextbox-specific-scrolling-issues
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Keyboard focus is requested again after rendering, at Render priority, rather
                // than inside the GotFocus handler itself.
                Keyboard.Focus((IInputElement)sender);
            }), System.Windows.Threading.DispatcherPriority.Render);
        }
        
        private void RichTextBoxText_LostFocus(object sender, RoutedEventArgs e)
        {
            this.SetWatermarkVisibility();
        }

        /// <summary>
        /// Keeps the panel's toggle states matching the formatting at the caret or selection.
        /// Without a panel there is nothing to update.
        /// </summary>
        private void RichTextBoxText_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (this.FormattingPanel == null)
            {
                return;
            }

            SetFormattingButtonsState();
        }

        /// <summary>
        /// Writes each formatting's IsApplied result for the current selection into the panel's
        /// matching checked property. It assumes FormattingPanel is not null.
        /// </summary>
        private void SetFormattingButtonsState()
        {
            foreach (var formatting in this._formattings)
            {
                this.FormattingPanel.SetValue(formatting.ButtonCheckedProperty, formatting.Formatter.IsApplied(this.Selection));
            }
        }

        private void RichTextBoxText_KeyDown(object sender, KeyEventArgs e)
        {
            // When AcceptsTab is false, Tab is left unhandled so normal focus navigation still
            // works.
            if (!this.AcceptsTab && e.Key == Key.Tab)
            {
                return;
            }

            var textRange = new TextRange(this.Document.ContentStart, this.Document.ContentEnd);
            this.ScrollToHorizontalOffset(this.HorizontalOffset);
            // Marks the key handled when the limit is reached with no selection to overwrite, and
            // always for Space and Return. Two is subtracted from the full range's text length, so
            // with a limit of 5 the check fires once that length reaches 7.
            if ((textRange.Text.Length - 2 >= this.MaxAllowedCharacters && this.Selection.IsEmpty) || 
                (e.Key == Key.Space || e.Key == Key.Return))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Reports whether a selection pointer lies inside the inline, bounds included, and still
        /// falls within the character limit. The offset from the inline's start is returned whether
        /// or not it matches. Example: textLength 8, limit 10 and offset 3 give 11, which is over
        /// the limit, so the result is false.
        /// </summary>
        private bool HasCurrentInlineTextPointer(int textLength, int maxAllowedCharacters, TextPointer selectionPointer, Inline i, out int offsetStartToSelection)
        {
            var hasTextPointer = false;

            offsetStartToSelection = i.ElementStart.GetOffsetToPosition(selectionPointer);

            if (i.ElementStart.CompareTo(selectionPointer) <= 0 &&
                               i.ElementEnd.CompareTo(selectionPointer) >= 0 &&
                               textLength + offsetStartToSelection <= maxAllowedCharacters)
            {
                hasTextPointer = true;
            }

            return hasTextPointer;
        }

        /// <summary>
        /// Flattens nested inlines into copied Runs in document order. It recurses into Spans and
        /// drops any other inline kind, such as line breaks or UI containers. Each copy gets the
        /// control's FontSize and the chosen property copiers, plus markers for the selection start
        /// and end.
        /// </summary>
        private RichTextRun[] RunsTree(IEnumerable<Inline> ic, ref int textLength, int maxAllowedCharacters, TextPointer selectionStart, TextPointer selectionEnd, ICollection<IRunPropertyCopier> propertyCopiers)
        {
            var runsList = new List<RichTextRun>();
            foreach (var inline in ic)
            {
                if (inline is Run run)
                {
                    var runText = run.Text;
                    // Once the limit is reached this inline list stops. Outer levels continue, but
                    // they also stop at their next Run because textLength stays at or above the
                    // limit.
                    if (textLength >= maxAllowedCharacters)
                    {
                        break;
                    }

                    if (textLength + run.Text.Length > maxAllowedCharacters)
                    {
                        // Cuts the run to the remaining quota. Example: textLength 7, limit 10 and
                        // run "hello" keep "hel", and textLength becomes 10.
                        runText = runText.Substring(0, maxAllowedCharacters - textLength);
                    }

                    int offsetToSelectionEnd;
                    // Both pointers are checked against the length before this run is counted, so
                    // the offset is measured from the run's own start.
                    var hasEndCaretText = this.HasCurrentInlineTextPointer(textLength, maxAllowedCharacters, selectionEnd, run, out offsetToSelectionEnd);
                    int offsetToSelectionStart;
                    var hasStartCaretText = this.HasCurrentInlineTextPointer(textLength, maxAllowedCharacters, selectionStart, run, out offsetToSelectionStart);

                    textLength += runText.Length;

                    var copiedRun = new Run(runText)
                    {
                        FontSize = this.FontSize
                    };

                    foreach (var propertyCopier in propertyCopiers)
                    {
                        propertyCopier.Copy(run, copiedRun);
                    }

                    runsList.Add(new RichTextRun
                    {
                        Run = copiedRun,
                        SelectionEndTextPointer = hasEndCaretText ? copiedRun.ElementEnd : null,
                        SelectionStartTextPointer = hasStartCaretText ? copiedRun.ElementStart : null,
                        OffsetToSelectionEnd = offsetToSelectionEnd,
                        OffsetToSelectionStart = offsetToSelectionStart,
                        DirectionStart = selectionStart.LogicalDirection,
                        DirectionEnd = selectionEnd.LogicalDirection
                    });
                }

                if (inline is Span span)
                {
                    runsList.AddRange(this.RunsTree(span.Inlines, ref textLength, maxAllowedCharacters, selectionStart, selectionEnd, propertyCopiers));
                }
            }

            return runsList.ToArray();
        }

        /// <summary>
        /// The bold, italic and underline callbacks differ only in which support property they pass
        /// to SetIsSupported.
        /// </summary>
        private static void PropertyChangedCallback_IsBoldSupported(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var isSupported = dependencyPropertyChangedEventArgs.NewValue;
            SetIsSupported(dependencyObject, isSupported, IsBoldSupportedProperty);
        }

        private static void PropertyChangedCallback_IsItalicSupported(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            object isSupported = dependencyPropertyChangedEventArgs.NewValue;
            SetIsSupported(dependencyObject, isSupported, IsItalicSupportedProperty);
        }

        private static void PropertyChangedCallback_IsUnderlineSupported(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            object isSupported = dependencyPropertyChangedEventArgs.NewValue;
            SetIsSupported(dependencyObject, isSupported, IsUnderlineSupportedProperty);
        }

        /// <summary>
        /// Copies the new support value onto the panel, using the same dependency property as the
        /// matching formatting. It then raises TextChanged to force a rebuild, so a formatting that
        /// is no longer supported is stripped by the reduced copier set. It does nothing, not even
        /// the rebuild, while there is no panel.
        /// </summary>
        private static void SetIsSupported(DependencyObject dependencyObject, object isSupported, DependencyProperty dependencyPropertyIsSupported)
        {
            var richTextBoxControl = dependencyObject as RichTextBoxControl;
            if (richTextBoxControl == null || richTextBoxControl.FormattingPanel == null)
            {
                return;
            }

            var formatting = richTextBoxControl._formattings.FirstOrDefault(f => f.IsSupportedProperty == dependencyPropertyIsSupported);
            if (formatting != null)
            {
                richTextBoxControl.FormattingPanel.SetValue(formatting.IsSupportedProperty, isSupported);
                // A synthetic TextChanged with UndoAction.None runs the full rebuild in
                // RichTextBoxText_TextChanged without any real edit.
                richTextBoxControl.RaiseEvent(new TextChangedEventArgs(TextChangedEvent, UndoAction.None));
            }
        }

        private static void PropertyChangedCallback_IsHighlightSupported(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var richTextBoxControl = dependencyObject as RichTextBoxControl;
            if (richTextBoxControl == null)
            {
                return;
            }

            // Forces a rebuild so highlight backgrounds are copied or dropped according to the new
            // flag.
            richTextBoxControl.RaiseEvent(new TextChangedEventArgs(TextChangedEvent, UndoAction.None));
        }

        /// <summary>
        /// Ties one toggleable formatting to its editor. The panel's routed click event is wired to
        /// OnFormattingPanelButtonClick through FormattingPanelPropertyChangedCallback.
        /// </summary>
        private class Formatting
        {
            private readonly RichTextBoxControl _rtb;

            public Formatting(RichTextBoxControl rtb, IRichTextSelectionFormatter formatter, IRunPropertyCopier copier, DependencyProperty buttonCheckedProperty, RoutedEvent buttonClickEvent,
                DependencyProperty isSupportedProperty)
            {
                this._rtb = rtb;
                this.Formatter = formatter;
                this.Copier = copier;
                this.ButtonCheckedProperty = buttonCheckedProperty;
                this.ButtonClickEvent = buttonClickEvent;
                this.IsSupportedProperty = isSupportedProperty;
            }

            public IRichTextSelectionFormatter Formatter { get; }

            public IRunPropertyCopier Copier { get; }

            public DependencyProperty ButtonCheckedProperty { get; }

            public RoutedEvent ButtonClickEvent { get; }

            public DependencyProperty IsSupportedProperty { get; }

            /// <summary>
            /// Toggles the formatting on the editor's current selection. It then returns focus to
            /// the editor and resynchronises every panel button from the resulting formatting.
            /// </summary>
            public void OnFormattingPanelButtonClick(object sender, RoutedEventArgs args)
            {
                this.Formatter.Toggle(this._rtb.Selection);
                this._rtb.Focus();
                this._rtb.SetFormattingButtonsState();
            }
        }
    }
}
