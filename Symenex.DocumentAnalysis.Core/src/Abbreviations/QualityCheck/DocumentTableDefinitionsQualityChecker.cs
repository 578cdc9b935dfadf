/*
 * Checks each document table's footnote abbreviation definitions against the abbreviations
 * actually found in that table. For each table, Validate gathers uses from the heading tokens and
 * from the per-table instance collection, and keys the footnote definitions by abbreviation. It
 * then works out which uses match no definition and which definitions match no use. A table with
 * at least one such issue gets a single DocumentTableDefinitionIssueTokenResult that lists every
 * undefined use and unused definition. The dictionaries and the comparer are set at construction
 * and only read afterwards.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
  using System.Collections.Generic;
  using System.Linq;
  using Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults;
  using Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable;
  using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
  using Symenex.DocumentAnalysis.Core.Common;
  using Symenex.DocumentAnalysis.Core.Common.Plus;
  using Symenex.DocumentAnalysis.Core.Properties;
  using Symenex.DocumentAnalysis.Core.Subjects;
  using Symenex.DocumentAnalysis.Core.Subjects.Instances;
  using Symenex.NaturalLanguageProcessor;

  internal class DocumentTableDefinitionsQualityChecker : IDocumentTableDefinitionsQualityChecker
  {
    #region Constants and Fields
    /// <summary>
    /// Every undefined or unused table entry is filed under this group name.
    /// </summary>
    private const EGroupName CategoryGroupName = EGroupName.AbbreviationQC;

    /// <summary>
    /// True only for a non-null token whose text is punctuation. It is handed to the token-list
    /// matcher as its skip predicate for default normalization.
    /// </summary>
    private static readonly System.Predicate<IToken> SkipTokenTextForDefaultNormalization = token => token != null && Symenex.Common.StringHelper.IsPunctuation(token.Text);
    #endregion

    #region Constructors and Destructors
    /// <summary>
    /// The table map is required, but the instance map may be null, in which case only heading
    /// abbreviations count as uses. Without a comparer, a SequentialTokenPlusEqualityComparer built
    /// with both flags true is used.
    /// </summary>
    internal DocumentTableDefinitionsQualityChecker(IReadOnlyDictionary<string, IDocumentTable> documentTablesById, IReadOnlyDictionary<string, IInstanceCollection<ISubjectInstance>> abbreviationInstancesByTableId, ITokenEqualityComparer<ISequentialTokenPlus> equalityComparer = null)
    {
      if (documentTablesById == null)
      {
        throw new System.ArgumentNullException("documentTablesById");
      }

      this.DocumentTablesByTableId = documentTablesById;

      this.AbbreviationInstancesByTableId = abbreviationInstancesByTableId;

      this.EqualityComparer = equalityComparer ?? new SequentialTokenPlusEqualityComparer(true, true);
    }
    #endregion

    #region Properties
    private IReadOnlyDictionary<string, IInstanceCollection<ISubjectInstance>> AbbreviationInstancesByTableId { get; }
    private IReadOnlyDictionary<string, IDocumentTable> DocumentTablesByTableId { get; }
    private ITokenEqualityComparer<ISequentialTokenPlus> EqualityComparer { get; }

    #endregion

    #region Public Methods and Operators
    public void Validate(ICollection<ITokenResult> results)
    {
      if (this.DocumentTablesByTableId != null)
      {
        foreach (KeyValuePair<string, IDocumentTable> kvp in this.DocumentTablesByTableId)
        {
          string tableId = kvp.Key;
          IDocumentTable documentTable;
          this.DocumentTablesByTableId.TryGetValue(tableId, out documentTable);
          
          if (documentTable != null)
          {
            // Uses and definitions are gathered per table, so a definition in one table's footnote
            // never satisfies a use in another table.
            ICollection<ISubject> tableAbbreviationInstances = GetTableAbbreviationInstances(documentTable, this.AbbreviationInstancesByTableId);
            ICollection<IAbbreviationDefinition> definitions = documentTable.Footnote.AbbreviationDefinitions;
            ValidateDefinitions(documentTable, GetSubjectDefinitionsMap(definitions), tableAbbreviationInstances, this.EqualityComparer, results);
          }
        }
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Collects uses into a HashSet, so equal subjects appear once: heading abbreviations first,
    /// then the table's registered abbreviation instances other than UnknownAbbreviationInstance. A
    /// null table or a blank Id yields null, which leaves every footnote definition reported as
    /// unused.
    /// </summary>
    private static ICollection<ISubject> GetTableAbbreviationInstances(IDocumentTable table, IReadOnlyDictionary<string, IInstanceCollection<ISubjectInstance>> instancesByTableId)
    {
      IInstanceCollection<ISubjectInstance> instances = null;
      ICollection<ISubject> abbreviationInstances = null;

      if (table != null && !string.IsNullOrWhiteSpace(table.Id))
      {
        abbreviationInstances = new HashSet<ISubject>();

        GetTableHeadingAbbreviationInstances(table, abbreviationInstances);

        if (instancesByTableId != null)
        {
          instancesByTableId.TryGetValue(table.Id, out instances);
        }

        if (instances != null)
        {
          foreach (ISubjectInstance instance in instances)
          {
            if (instance is IAbbreviationInstance && !(instance is UnknownAbbreviationInstance))
            {
              abbreviationInstances.Add(instance);
            }
          }
        }
      }

      return abbreviationInstances;
    }

    /// <summary>
    /// Rebuilds abbreviation uses from heading tokens tagged with the AbbreviationInstance
    /// category. Tagged tokens accumulate into a run. The run becomes one AbbreviationInstance when
    /// a token is the last in one of its groups (Position equals Length), or at once when the token
    /// has no group ids or no group positions. Untagged tokens are skipped without closing a run.
    /// Example: tagged tokens at positions 1/2 and 2/2 yield one instance of two tokens.
    /// </summary>
    private static void GetTableHeadingAbbreviationInstances(IDocumentTable table, ICollection<ISubject> abbreviationInstances)
    {
      List<IToken> tokens = new List<IToken>();

      foreach (IToken token in table.HeadingTokens)
      {
        ISequentialTokenPlus tokenPlus = token as ISequentialTokenPlus;

        if (tokenPlus != null && tokenPlus.HasCategory("AbbreviationInstance"))
        {
          tokens.Add(tokenPlus);

          HashSet<int> groupIds;

          if (tokenPlus.GroupIds != null && tokenPlus.GroupIds.TryGetValue("AbbreviationInstance", out groupIds) && groupIds != null)
          {
            if (tokenPlus.GroupPosition != null)
            {
              foreach (int groupId in groupIds)
              {
                GroupSequence groupSequence;

                if (tokenPlus.GroupPosition.TryGetValue(groupId, out groupSequence) && groupSequence != null && groupSequence.Position == groupSequence.Length)
                {
                  abbreviationInstances.Add(new AbbreviationInstance(tokens));

                  tokens = new List<IToken>();
                }
              }
            }
            else
            {
              abbreviationInstances.Add(new AbbreviationInstance(tokens));

              tokens = new List<IToken>();
            }
          }
          else
          {
            abbreviationInstances.Add(new AbbreviationInstance(tokens));

            tokens = new List<IToken>();
          }
        }
      }

      // A run whose closing token never appeared still becomes an instance, so a trailing partial
      // group is kept.
      if (tokens.Count > 0)
      {
        abbreviationInstances.Add(new AbbreviationInstance(tokens));
      }
    }

    /// <summary>
    /// Keys definitions by their abbreviation and drops null definitions or abbreviations, so every
    /// value has a non-null Abbreviation. Of two definitions with an equal abbreviation, the later
    /// one is kept. A null or empty input returns null.
    /// </summary>
    private static IReadOnlyDictionary<ISubject, IAbbreviationDefinition> GetSubjectDefinitionsMap(ICollection<IAbbreviationDefinition> definitions)
    {
      if (definitions != null && definitions.Count > 0)
      {
        Dictionary<ISubject, IAbbreviationDefinition> subjectDefinitions = new Dictionary<ISubject, IAbbreviationDefinition>();

        foreach (IAbbreviationDefinition definition in definitions)
        {
          IAbbreviation abbreviation = definition != null ? definition.Abbreviation : null;

          if (abbreviation != null)
          {
            subjectDefinitions[abbreviation] = definition;
          }
        }

        return subjectDefinitions;
      }

      return null;
    }

    /// <summary>
    /// Reports at most one result per table, and only when there is at least one undefined use or
    /// unused definition. A null table or a null results collection suppresses it.
    /// </summary>
    private static void ValidateDefinitions(IDocumentTable table, IReadOnlyDictionary<ISubject, IAbbreviationDefinition> subjectDefinitions, ICollection<ISubject> subjectInstances, ITokenEqualityComparer<ISequentialTokenPlus> equalityComparer, ICollection<ITokenResult> results)
    {
      ICollection<ISubject> undefinedAbbreviations;
      ICollection<IAbbreviationDefinition> unusedAbbreviations;

      GetUnusedAndUndefinedAbbreviations(subjectDefinitions, subjectInstances, equalityComparer, out undefinedAbbreviations, out unusedAbbreviations);

      if ((unusedAbbreviations != null && unusedAbbreviations.Count > 0) || (undefinedAbbreviations != null && undefinedAbbreviations.Count > 0))
      {
        if (table != null && results != null)
        {
          DocumentTableDefinitionIssueTokenResult issueResult = new DocumentTableDefinitionIssueTokenResult(table);

          if (undefinedAbbreviations != null)
          {
            foreach (ISubject subject in undefinedAbbreviations)
            {
              issueResult.AddInstance(subject.Tokens, CategoryGroupName, Resources.AbbreviationTableQcUndefinedAbbreviation);
            }
          }

          if (unusedAbbreviations != null)
          {
            foreach (IAbbreviationDefinition unusedAbbreviation in unusedAbbreviations)
            {
              issueResult.AddInstance(unusedAbbreviation.Tokens, CategoryGroupName, Resources.AbbreviationTableQcUnusedAbbreviation);
            }
          }

          results.Add(issueResult);
        }
      }
    }

    /// <summary>
    /// Both sets start out full: every use counts as undefined and every definition as unused. A
    /// match removes every matching use and its definition. Matching needs both sides to be non-null. If
    /// either is null, the other set comes back unreduced, so everything in it gets reported.
    /// </summary>
    private static void GetUnusedAndUndefinedAbbreviations(IReadOnlyDictionary<ISubject, IAbbreviationDefinition> subjectDefinitions, ICollection<ISubject> subjectInstances, ITokenEqualityComparer<ISequentialTokenPlus> equalityComparer, out ICollection<ISubject> undefinedAbbreviations, out ICollection<IAbbreviationDefinition> unusedAbbreviations)
    {
      undefinedAbbreviations = subjectInstances != null ? new HashSet<ISubject>(subjectInstances) : null;

      unusedAbbreviations = subjectDefinitions?.Values != null ? new HashSet<IAbbreviationDefinition>(subjectDefinitions.Values) : null;

      if (undefinedAbbreviations != null && unusedAbbreviations != null)
      {
        foreach (IAbbreviationDefinition definition in subjectDefinitions.Values)
        {
          // Abbreviation is non-null here because GetSubjectDefinitionsMap drops definitions
          // without one.
          List<IToken> definitionTokens = definition.Abbreviation.Tokens.ToList();

          bool found = false;

          // A definition with no tokens matches nothing and so stays in the unused set.
          if (definitionTokens.Count != 0)
          {
            foreach (ISubject instance in subjectInstances)
            {
              ISequentialToken lastMatched;
              InconsistencyKind inconsistencies;
              // Matching starts at the use's first token, taken as an ISequentialToken, and
              // compares the definition's tokens in sequence with the injected comparer.
              bool matched = SequentialTokenPlusEqualityComparer.TokenListMatchesFromStartingToken(definitionTokens, instance.FirstToken as ISequentialToken, equalityComparer, SkipTokenTextForDefaultNormalization, out lastMatched, out inconsistencies);

              if (matched)
              {
                found = true;
                undefinedAbbreviations.Remove(instance);
                // Every use that matches the definition is removed from the undefined set.
              }
            }

            // Example: with definitions {ABC} and uses {ABC, XYZ}, ABC leaves both sets, so only
            // XYZ is reported as undefined.
            if (found)
            {
              unusedAbbreviations.Remove(definition);
            }
          }
        }
      }
    }
    #endregion
  }
}
