/*
 * Runs the usage checks for one abbreviation's collection of instances and copies the resulting
 * issues into a shared results list. Validate picks a usage-state object from the definition's
 * concrete type and sorts the instances. It then sends each instance to the checker for its kind,
 * and those checkers record results in that state and read what earlier instances left there.
 * Across calls, the checker also keeps the lowest token ids of colliding abbreviation instances it
 * has already checked.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
  using System;
  using System.Collections.Generic;
  using Symenex.DocumentAnalysis.Core.Abbreviations.AnalysisResults;
  using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
  using Symenex.DocumentAnalysis.Core.Common;
  using Symenex.DocumentAnalysis.Core.Properties;
  using Symenex.DocumentAnalysis.Core.Subjects;
  using Symenex.DocumentAnalysis.Core.Subjects.Instances;
  using Symenex.NaturalLanguageProcessor;

  internal class SubjectInstanceUsageQualityChecker : ISubjectInstanceQualityChecker
  {
    #region Constants and Fields
    /// <summary>
    /// Holds the lowest token ids of colliding-definition instances already passed to
    /// CollidingDefinitionQualityChecker. It lives as long as the checker, so a repeat id in a
    /// later Validate call is skipped.
    /// </summary>
    private ICollection<int> HandledCollisionResults;
    #endregion

    #region Constructors and Destructors
    internal SubjectInstanceUsageQualityChecker(IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection> definitionUsagesMap, IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection> abbreviationUsagesMap)
    {
      if (definitionUsagesMap == null)
      {
        throw new ArgumentNullException("definitionUsagesMap");
      }

      if (abbreviationUsagesMap == null)
      {
        throw new ArgumentNullException("abbreviationUsagesMap");
      }

      this.DefinitionUsagesMap = definitionUsagesMap;
      this.AbbreviationUsagesMap = abbreviationUsagesMap;
      this.HandledCollisionResults = new HashSet<int>();
    }
    #endregion

    #region Properties
    private IReadOnlyDictionary<IAbbreviation, IDefinitionUsageInstanceCollection> DefinitionUsagesMap { get; }
    private IReadOnlyDictionary<IAbbreviation, IAbbreviationInstanceCollection> AbbreviationUsagesMap { get; }
    /// <summary>
    /// Replaced for each handled definition type. The per-instance checkers write into it, and the
    /// final loop reads its AllResults.
    /// </summary>
    private IUsageQcState QcState { get; set; }
    #endregion

    #region Public Methods and Operators
    public void Validate(IBaseAbbreviationsInstanceCollection subjectInstanceCollection, ICollection<ITokenResult> results)
    {
      if (subjectInstanceCollection?.Instances != null && results != null)
      {
        IAbbreviationDefinition definition = subjectInstanceCollection.Subject;

        if (definition is CollidingAbbreviationDefinition)
        {
          this.QcState = new CollidingDefinitionQcState(definition);
        }
        else if (definition is MasterListAbbreviationDefinition)
        {
          this.QcState = new MasterListUsageQcState(definition);
        }
        else if (definition is LoaAbbreviationDefinition)
        {
          this.QcState = new LoaUsageQcState(definition);
        }
        else if (definition is InlineAbbreviationDefinition)
        {
          this.QcState = new InlineUsageQcState(definition);
        }
        else if (definition is UnknownAbbreviationDefinition)
        {
          this.QcState = new UnknownAbbreviationUsageQcState(definition);
        }
        else if (definition is TableFootnoteAbbreviationDefinition)
        {
          // Table-footnote definitions get no usage results from this checker.
          return;
        }

        // Example: one inline-defined use and no abbreviated uses gives 1. With no known uses at
        // all, nothing is checked.
        int knownUsageCount = subjectInstanceCollection.AbbreviationInstanceCount + subjectInstanceCollection.InlineDefinedInstanceCount;

        if (knownUsageCount == 0)
        {
          return;
        }

        int instanceCollectionCount = subjectInstanceCollection.Instances.Count;

        // Order matters because checkers such as DefinitionUsageQualityChecker read state, like
        // InlineDefinedCandidateFound, that earlier instances set.
        subjectInstanceCollection.Sort();

        foreach (ISubjectInstance instance in subjectInstanceCollection.Instances)
        {
          // Colliding checks run in addition to the kind-specific checks below, not instead of
          // them.
          if (definition is CollidingAbbreviationDefinition && instance is IAbbreviationInstance && !this.HandledCollisionResults.Contains(instance.LowestTokenId) && !instance.IsInTable)
          {
            this.HandledCollisionResults.Add(instance.LowestTokenId);

            CollidingDefinitionQualityChecker.Check(instance, definition, this.QcState);
          }

          // A lone use, both the only known use and the only instance, is asked to be expanded
          // unless the definition must always be abbreviated. Uses in tables are exempt.
          if (knownUsageCount == 1 && instanceCollectionCount == 1 && definition.InstanceForm != AbbreviationInstanceForm.AlwaysAbbreviate)
          {
            if (!instance.IsInTable)
            {
              IUsageQualityCheckResult result = this.QcState.AddResult(instance, EGroupName.AbbreviationUsageShouldExpand, Resources.AbbreviationUsageQCExpandLoneAbbreviationInstance);

              AbbreviationHelpers.ApplyMarkupsForDefinitionInstance(instance as IDefinitionUsageInstance, result, definition);
            }
          }
          else if (definition is UnknownAbbreviationDefinition)
          {
            UnknownAbbreviationQualityChecker.Check(instance as IAbbreviationInstance, definition, this.QcState);
          }
          else if (!instance.IsInTable)
          {
            //// abbreviations in Tables MUST be from authorized list
            if (instance is IAbbreviationDescriptionInstance)
            {
              DescriptionUsageQualityChecker.Check(instance as IAbbreviationDescriptionInstance, definition, this.QcState);
            }
            else if (instance is IAbbreviationInstance)
            {
              AbbreviationUsageQualityChecker.Check(instance as IAbbreviationInstance, definition, this.QcState);
            }
            else if (instance is IDefinitionUsageInstance)
            {
              DefinitionUsageQualityChecker.Check(instance as IDefinitionUsageInstance, definition, this.QcState);
            }
          }
        }

        // Every result held by the state, including those from collision checks, is appended in
        // the order the state's dictionary enumerates them.
        if (this.QcState?.AllResults?.Count > 0)
        {
          foreach (IUsageQualityCheckResult result in this.QcState.AllResults.Values)
          {
            results.Add(result);
          }
        }
      }
    }
    #endregion
  }
}
