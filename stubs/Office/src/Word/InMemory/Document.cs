// A stand-in for Microsoft Word's document: a package read from a .docx or Word XML file, its stories, its
// collections, and Close / Save / SaveAs2, which raise the application's events as Word does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Office.Interop.Word.InMemory;

namespace Microsoft.Office.Interop.Word
{
    public class DocumentClass : Document
    {
        private static readonly XNamespace W = Package.W;
        private static int _untitled;
        private static int _lastDocId;
        /// <summary>A number unique to each document opened in this process, as Word gives.</summary>
        public int DocID { get; } = ++_lastDocId;
        private readonly Dictionary<string, Story> _stories = new Dictionary<string, Story>();
        private string _fullName;
        internal readonly ApplicationClass App;
        internal readonly Package Package;
        internal readonly WindowImpl Window;
        internal readonly SelectionImpl Selection;
        internal readonly List<RangeImpl> HitHighlights = new List<RangeImpl>();
        internal readonly string[] ToaCategories = { "Cases", "Statutes", "Other Authorities", "Rules", "Treatises", "Regulations", "Constitutional Provisions", "8", "9", "10", "11", "12", "13", "14", "15", "16" };
        internal bool ReadOnlyFlag;
        internal bool ShowHiddenBookmarks;

        /// <summary>A new blank document in the running Word (made if there is none), as new Document() gives in Word.</summary>
        public DocumentClass() : this(ApplicationClass.Running ?? new ApplicationClass(), Package.Blank(), null)
        {
            App.Added(this);
        }

        internal DocumentClass(ApplicationClass app, Package package, string fullName)
        {
            App = app;
            Package = package;
            _fullName = fullName ?? "Document" + (++_untitled);
            Window = new WindowImpl(this);
            Selection = new SelectionImpl(Main, 0, 0);
            Saved = true;
        }

        internal string MainPart => Package.MainPartName;
        internal XElement Body => Package.PartXml(MainPart).Element(W + "body");

        internal Story Main => StoryOf(MainPart, WdStoryType.wdMainTextStory, () => Body);

        internal Story StoryOf(string part, WdStoryType type, Func<XElement> root)
        {
            var key = part + "#" + (int)type;
            if (!_stories.TryGetValue(key, out var story))
            {
                var el = root();
                if (el == null) return null;
                _stories[key] = story = new Story(this, type, el, part);
            }
            return story;
        }

        /// <summary>The story of a related part (footnotes, endnotes, comments), or null when the document has none.</summary>
        internal Story RelatedStory(string relType, WdStoryType type)
        {
            var rel = Package.RelationshipOfType(MainPart, relType);
            if (rel == null) return null;
            var part = Package.ResolveTarget(MainPart, (string)rel.Attribute("Id"));
            return StoryOf(part, type, () => Package.PartXml(part));
        }

        internal Story HeaderFooterStory(XElement sectPr, bool header, string kind)
        {
            var reference = sectPr?.Elements(W + (header ? "headerReference" : "footerReference")).FirstOrDefault(r => ((string)r.Attribute(W + "type") ?? "default") == kind);
            if (reference == null) return null;
            var part = Package.ResolveTarget(MainPart, (string)reference.Attribute(Package.R + "id"));
            var type = header
                ? kind == "first" ? WdStoryType.wdFirstPageHeaderStory : kind == "even" ? WdStoryType.wdEvenPagesHeaderStory : WdStoryType.wdPrimaryHeaderStory
                : kind == "first" ? WdStoryType.wdFirstPageFooterStory : kind == "even" ? WdStoryType.wdEvenPagesFooterStory : WdStoryType.wdPrimaryFooterStory;
            return StoryOf(part, type, () => Package.PartXml(part));
        }

        internal IEnumerable<Story> AllStories()
        {
            yield return Main;
            foreach (var s in new[] { RelatedStory("footnotes", WdStoryType.wdFootnotesStory), RelatedStory("endnotes", WdStoryType.wdEndnotesStory), RelatedStory("comments", WdStoryType.wdCommentsStory) })
                if (s != null) yield return s;
            foreach (var sect in Sections.Cast<SectionImpl>())
                foreach (var header in new[] { true, false })
                    foreach (var kind in new[] { "even", "default", "first" })
                        if (HeaderFooterStory(sect.SectPr, header, kind) is Story s) yield return s;
        }

        internal void Changed() => Saved = false;

        internal XElement Settings => Package.PartXml(Package.ResolveTarget(MainPart, (string)Package.RelationshipOfType(MainPart, "settings")?.Attribute("Id") ?? "")
                                                      ?? "/word/settings.xml");

        internal XElement EnsureSettings()
        {
            var settings = Settings;
            if (settings != null) return settings;
            Package.AddRelationship(MainPart, "settings", "settings.xml", false);
            return Package.AddPart("/word/settings.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml", new XElement(W + "settings", new XAttribute(XNamespace.Xmlns + "w", W)));
        }

        internal static object Value(object o) => o == null || o is Missing ? null : o;

        // ---- _Document -----------------------------------------------------------------------------

        public Window ActiveWindow => Window;
        public Windows Windows => new WindowsImpl(new Window[] { Window });
        public Application Application => App;
        /// <summary>
        /// Assigning a shape does nothing in this stub, but in Word Background can be set.
        /// </summary>
        public Shape Background { get => new ShapeImpl(this); set { } }
        public Bookmarks Bookmarks => new BookmarksImpl(Whole);
        public Comments Comments => new CommentsImpl(this, null);
        public int CompatibilityMode => int.TryParse((string)Settings?.Element(W + "compat")?.Elements(W + "compatSetting").FirstOrDefault(c => (string)c.Attribute(W + "name") == "compatibilityMode")?.Attribute(W + "val"), out var mode) ? mode : (int)WdCompatibilityMode.wdWord2003;
        public Range Content => Whole;
        internal RangeImpl Whole => new RangeImpl(Main, 0, Main.Length);
        public ContentControls ContentControls => new ContentControlsImpl(Whole);
        public object CustomDocumentProperties => new DocumentPropertiesImpl(this);
        public Microsoft.Office.Core.CustomXMLParts CustomXMLParts => new CustomXMLPartsImpl(this, null);
        public Endnotes Endnotes => new EndnotesImpl(this, null);
        public Fields Fields => new FieldsImpl(Whole);
        public bool Final
        {
            get => ((DocumentPropertiesImpl)CustomDocumentProperties).ValueOf("_MarkAsFinal") is bool b && b;
            set => ((DocumentPropertiesImpl)CustomDocumentProperties).Set("_MarkAsFinal", value);
        }
        public Footnotes Footnotes => new FootnotesImpl(this, null);
        public string FullName => _fullName;
        public Hyperlinks Hyperlinks => new HyperlinksImpl(Whole);
        public InlineShapes InlineShapes => new InlineShapesImpl(Whole);
        public string Name => System.IO.Path.GetFileName(_fullName);
        public Paragraphs Paragraphs => new ParagraphsImpl(Whole);
        public string Path => System.IO.Path.IsPathRooted(_fullName) ? System.IO.Path.GetDirectoryName(_fullName) : "";
        public Microsoft.Office.Core.Permission Permission { get; } = new PermissionImpl();

        public WdProtectionType ProtectionType
        {
            get
            {
                var protection = Settings?.Element(W + "documentProtection");
                if (protection == null || !new[] { "1", "true", "on" }.Contains((string)protection.Attribute(W + "enforcement"))) return WdProtectionType.wdNoProtection;
                switch ((string)protection.Attribute(W + "edit"))
                {
                    case "readOnly": return WdProtectionType.wdAllowOnlyReading;
                    case "comments": return WdProtectionType.wdAllowOnlyComments;
                    case "trackedChanges": return WdProtectionType.wdAllowOnlyRevisions;
                    case "forms": return WdProtectionType.wdAllowOnlyFormFields;
                    default: return WdProtectionType.wdNoProtection;
                }
            }
        }

        public bool ReadOnly => ReadOnlyFlag;
        public Revisions Revisions => new RevisionsImpl(Whole);
        public bool Saved { get; set; }
        public Sections Sections => new SectionsImpl(this);
        public StoryRanges StoryRanges => new StoryRangesImpl(this);
        public Tables Tables => new TablesImpl(Main, Main.MarksOf("tbl").Where(m => m.El.Parent == Body));
        public TablesOfAuthoritiesCategories TablesOfAuthoritiesCategories => new ToaCategoriesImpl(this);
        public TablesOfContents TablesOfContents => new TablesOfContentsImpl(Main, false);
        public TablesOfFigures TablesOfFigures => new TablesOfFiguresImpl(Main);

        public bool TrackRevisions
        {
            get => Settings?.Element(W + "trackRevisions") is XElement t && (string)t.Attribute(W + "val") != "false" && (string)t.Attribute(W + "val") != "0";
            set
            {
                Settings?.Element(W + "trackRevisions")?.Remove();
                if (value) EnsureSettings().AddFirst(new XElement(W + "trackRevisions"));
            }
        }

        public Variables Variables => new VariablesImpl(this);
        public string WordOpenXML => Content.WordOpenXML;

        public void Activate()
        {
            App.Activated(this);
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            // A missing SaveChanges, or wdPromptToSaveChanges, closes an unsaved document without
            // saving or asking here. Word would ask the user in that case.
            if (App.BeforeClose(this)) return;
            var save = Value(SaveChanges);
            if (save != null && Convert.ToInt32(save) == (int)WdSaveOptions.wdSaveChanges && !Saved) Save();
            App.Closed(this);
        }

        public Range Range(ref object Start, ref object End)
        {
            var s = Value(Start) == null ? 0 : Convert.ToInt32(Start);
            var e = Value(End) == null ? Main.Length : Convert.ToInt32(End);
            return new RangeImpl(Main, s, e);
        }

        /// <summary>Saves to the file the document came from; a new document has none, so Word would ask for a name (the stand-in shows no dialog).</summary>
        public void Save()
        {
            var hasFile = System.IO.Path.IsPathRooted(_fullName);
            if (App.BeforeSave(this, !hasFile) || !hasFile) return;
            Package.Save(_fullName, false);
            Saved = true;
        }

        /// <summary>
        /// Only FileName and FileFormat are used. Word also applies the passwords, encoding, line
        /// endings and the other arguments.
        /// </summary>
        public void SaveAs2(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles,
            ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat,
            ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions,
            ref object LineEnding, ref object AddBiDiMarks, ref object CompatibilityMode)
        {
            if (App.BeforeSave(this, false)) return;
            _fullName = System.IO.Path.GetFullPath((string)Value(FileName) ?? _fullName);
            Package.Save(_fullName, Value(FileFormat) is object f && Convert.ToInt32(f) == (int)WdSaveFormat.wdFormatXMLDocument && _fullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
            Saved = true;
        }

        /// <summary>The stand-in keeps no undo history, so there is nothing to clear.</summary>
        public void UndoClear() { }

        /// <summary>
        /// The password is ignored here and protection is always removed. Word raises an error when
        /// the password is wrong.
        /// </summary>
        public void Unprotect(ref object Password) => Settings?.Element(W + "documentProtection")?.Remove();
    }
}
