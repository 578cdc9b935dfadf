/*
 * Runs the editing-mistake checks on each document whose Id is 0 and that has a token linked list,
 * then stores and registers the results. The NLP pass runs first and the spacing checks take its
 * result list. Results whose text sources carry an excluded category or HeaderFooter are then
 * filtered out into a new list. That new list is handed in turn to the quote, bullet and footnote
 * consistency, hyphenation, accent and contraction checks. The same list is finally assigned to
 * document.Matches.EditingMistakes and registered with the response.
 */
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.EditingMistakes.Hyphens;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Linq.Expressions;
using NlpEditingMistakes = Symenex.NaturalLanguageProcessor.EditingMistakes;

namespace Symenex.DocumentAnalysis.Core.EditingMistakes
{
  internal class MicroEngineEditingMistakes : AEngine
  {
    /////////////////////////////////////////////////////////////////////
    public override void Think(SoftResponse response, PreferencesPlus preferences)
    {
      // Right now we are going to iterate through all stories and find the Body
      foreach (var document in response.Documents)
      {
        // Null documents and any document whose Id is not 0 are skipped, so only one document per
        // response is analysed.
        if ((document == null) || (document.Id != 0))
          continue;

        var linkedList = document.TokenLinkedList;
        // A document with no token linked list has nothing to scan and produces no registration.
        if (linkedList == null)
          continue;

        // A fresh set is built for each document, so removing HeaderFooter never alters the shared
        // ExcludedFromResults source.
        HashSet<string> excludedFromResultsCategories = new HashSet<string>();
        excludedFromResultsCategories.AddAllNotNullOrEmpty(SpecializedTokenCategories.ExcludedFromResults);
        // With HeaderFooter dropped from the exclusions, the NLP and spacing passes also report
        // mistakes in header and footer tokens.
        excludedFromResultsCategories.Remove("HeaderFooter");

        // EditingMistakesSpacing.IsMatchingStory is passed as a method group, so the NLP pass
        // calls it as a callback rather than a value.
        List<TokenResult> editingMistakes = new NlpEditingMistakes(excludedFromResultsCategories, EditingMistakesSpacing.IsMatchingStory).GetResults(linkedList);

        EditingMistakesSpacing editingMistakesSpacing = new EditingMistakesSpacing();
        // The spacing pass receives the NLP result list, so both sets of results are held in the
        // same list before filtering.
        editingMistakesSpacing.GetResults(linkedList, editingMistakes);

        // Since we ignored header/footer above we are going to get any additional
        // results within the header footer but remove any level 0 or 100 results since
        // we already created them above in the EditingMistakes above
        var editingMistakesHeaderFooter = TokenResult.RemoveResultsWithTextSourcesContainingTheseCategories(editingMistakes, new HashSet<string>(excludedFromResultsCategories) { "HeaderFooter" });

        // quote bullet and footnote consistency
        editingMistakesSpacing.GetQuotesBulletAndFootnoteConsistencyResults(linkedList, editingMistakesHeaderFooter);

        // The hyphenation, accent and contraction checkers are built from the document and all
        // take the same filtered list.
        EditingMistakesHyphenation editingMistakesHyphenation = new EditingMistakesHyphenation(document);
        editingMistakesHyphenation.GetResults(editingMistakesHeaderFooter);

        Accents.EditingMistakesAccents editingMistakesAccents = new Accents.EditingMistakesAccents(document);
        editingMistakesAccents.GetResults(editingMistakesHeaderFooter);

        Contractions.EditingMistakesContractions editingMistakesContractions = new Contractions.EditingMistakesContractions(document);
        editingMistakesContractions.GetResults(editingMistakesHeaderFooter);

        document.Matches.EditingMistakes = editingMistakesHeaderFooter;
        // The property name for registration comes from the lambda through Member.GetName, so
        // renaming EditingMistakes keeps the registered name in step.
        response.Register(editingMistakesHeaderFooter, document.Id, 
                          GetMicroEngineType(), string.Empty, 
                          Member.GetName<List<TokenResult>>(() => document.Matches.EditingMistakes),
                          EResultGroupingType.EditingMistakes);
      }
    }
  }
}
