#region Namespaces

using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
#endregion

namespace Symenex.DocumentAnalysis.Core.Common
{
  /// <summary>
  /// This class is intended to contain static data supporting:
  ///  - numbering
  ///  - detection of references to numbered or tagged internal or external content
  /// </summary>
  public partial class NumberingFactory
  {
    #region properties

    /// <summary>
    /// Guards the lazy build of the static tables below, which are published before they are filled.
    /// </summary>
    private static readonly object _tablesLock = new object();

    // character sets enabling ordinal identification
    private static Dictionary<string, int> _dictionaryRomanNumbers;

    private static Dictionary<int, string> _dictionaryRomanValues;

    /// <summary>
    /// Reverse view of DictionaryRomanNumbers, built lazily on first read and cached for the life
    /// of the process. If two Roman keys share a value, the key enumerated last wins, so only one
    /// spelling per value survives.
    /// </summary>
    public static Dictionary<int, string> DictionaryRomanValues
    {
      get
      {
        // The null check and fill run under _tablesLock, so a table is built once and no thread sees
        // it part-filled.
        lock (_tablesLock)
        if (_dictionaryRomanValues == null)
        {
          _dictionaryRomanValues = new Dictionary<int, string>();
          foreach (KeyValuePair<string, int> pair in DictionaryRomanNumbers)
          {
            // The indexer is used rather than Add, so a repeated value overwrites instead of
            // throwing.
            _dictionaryRomanValues[pair.Value] = pair.Key;
          }
        }
        return _dictionaryRomanValues;
      }
    }


    private static Dictionary<string, int> _dictionaryOrdinal = null;

    private static Dictionary<string, int> _dictionaryOrdinalNumeric = null;

    private static Dictionary<string, int> _dictionaryCardinal = null;
    private static Dictionary<char, int> _dictionaryAlphaCharacters = null;
    private static List<string> _listRomanNumbers = null;
    private static List<string> _listOrdinal = null;
    private static List<string> _listOrdinalNumeric = null;
    private static List<string> _listCardinal = null;
    private static List<char> _listAlphaCharacters = null;

    /// <summary>
    /// These Hashtable fields are untyped, so readers must cast their keys and values themselves.
    /// </summary>
    private static Hashtable _hashtableCharactersExcluded;

    /// <summary>
    /// String of ordinal atoms separated by a separator
    /// </summary>
    private static Hashtable _hashtableOrdinalAtoms;

    private static Hashtable _hashtableOrdinalNumericAtoms;

    /// <summary>
    /// These character sequences are only valid after a legitimate number 
    /// </summary>
    private static Hashtable _hashtableCardinalAtoms;

    private static Hashtable _hashtableWordsExcluded;

    /// <summary>
    /// Key under which document-wide default formatting is held, kept apart from real style ids.
    /// </summary>
    private const string DocumentDefaultsStyleId = "w:docDefault";

    private static HashSet<string> _hashsetNumberingKeyWords;

    private static HashSet<string> _hashsetNumberingKeyWordsSingular;

    private static HashSet<string> _hashsetNumberingKeyWordsPlural;


    private static Hashtable _hashtableReferenceKeyWords;

    private static Hashtable _hashtableReferenceTriggerLocatorAbove;

    private static Hashtable _hashtableReferenceTriggerLocatorBelow;


    private static Hashtable _hashtableSentenceEndingOrBreakingCharacters;

    /// <summary>
    /// Everything from here down is per instance and belongs to the single document being analysed.
    /// The static tables above are shared by every instance.
    /// </summary>
    public ThemeIq Theme { get; set; }

    private Dictionary<string, AbstractNum> _listsDef = new Dictionary<string, AbstractNum>();

    /// <summary>
    /// The setter swaps the whole dictionary, and the initialiser gives an empty one. Assigning
    /// null makes later lookups throw.
    /// </summary>
    public Dictionary<string, AbstractNum> ListsDef
    {
      get { return _listsDef; }
      set { _listsDef = value; }
    }

    /// <summary>
    /// Concrete list instances, kept apart from the abstract definitions in ListsDef.
    /// </summary>
    private Dictionary<string, Num> _lists = new Dictionary<string, Num>();

    public Dictionary<string, Num> Lists
    {
      get { return _lists; }
      set { _lists = value; }
    }


    private Dictionary<string, Style> _styles = new Dictionary<string, Style>();

    public Dictionary<string, Style> Styles
    {
      get { return _styles; }
      set { _styles = value; }
    }

        

    /// <summary>
    /// Readonly and with no property shown, so these font tables can be filled but never replaced.
    /// </summary>
    private readonly Dictionary<string, EFontEffect> _fontEffects = new Dictionary<string, EFontEffect>();
    private readonly Dictionary<string, EFontStyle> _fontStyles = new Dictionary<string, EFontStyle>();

    private readonly Dictionary<string, EFontUnderlineStyle> _fontUnderlineStyles =
      new Dictionary<string, EFontUnderlineStyle>();


    /// <summary>
    /// Clean up punctuation in lists that affect conversion to numbers
    /// e.g. remove commas and dots between numbers
    /// remove spaces between numbers or end them with a comma
    /// e.g. 2.1(d) is a valid content identifier that is likely to be numbered using this hierarchical 
    /// approach, but needs conversion in order to be sorted correctly.
    /// 
    /// Also, the trail of numbers represented in the locator should also show a complete set of ancestors
    /// modulo the first word being known to contain content.
    /// e.g. if "4" is known to be the start of a hierarchy, then if we find "1(a)" in the locator list, 
    /// but not 4.1.1, we should add it createing a full hierarchy.
    /// 
    /// Also, there are certain schedules that may not have meaningful traversals e.g.
    /// Exhibits are for documents and so it is not accurate to compare 
    /// where A comes before B.  
    /// </summary>
    private static Hashtable _hashtableNumberingDoublePunctuation;

    private static Hashtable _hashtableNumberingDoubleSpaceRequired;

    /// <summary>
    /// This is the definition of the words that are likely to be numbered  in structural 
    /// headings:
    /// 
    /// PART, ARTICLE, CLAUSE, SCHEDULE, EXHIBIT
    /// 
    /// 9.3.0 Table of acceptable variations on numbering with or without a keyword 
    /// ------
    /// ARTICLE one ... for documents of type agreement, contract, deed, escrow, heads-of-terms,
    ///  header, indenture, letter, letter-of-credit, memorandum-of-understanding, promissory-note,
    ///  proxy, release, statement-of-understanding, warrant
    /// CLAUSE xx ...for documents of category agreement, contract, deed, head-of-terms, indenture,
    ///  letter, letter-of-credit, memorandum-of-understanding, promissory-note, release, 
    ///  statement-of-understanding, warrant
    /// 
    /// </summary>
    private static List<string> _listNumberingKeyWords;

    #endregion

    #region constructor

    /// <summary>
    /// Built-in list definitions are created before Issues is initialised. Anything
    /// CreateBuildInListDefs does that records an issue would find Issues still null.
    /// </summary>
    public NumberingFactory()
    {
      CreateBuildInListDefs();
      this.Issues = new HashSet<NumberingIssues>();
    }

    #endregion
    
    #region enum NumberingIssues

    // The problems found when running the numbering analysis.
    public HashSet<NumberingIssues> Issues { get; private set; }

    #endregion
  }
}
