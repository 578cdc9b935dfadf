/*
 * Defines the fix kinds and the shared contract that every fix service extends. Each specialised
 * service adds its own Fix overload returning FixResult. IFixService supplies undo-record names
 * per FixType, updates the fix state of sources and items after a fix, and provides range helpers.
 * These helpers prepare paragraph ranges, find matching ranges and adjust ranges after an
 * insertion.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    public enum FixType
    {
        None,
        UpdateReference,
        InsertCrossReference,
        FixTypedReference,
        ExpandAbbreviation,
        AbbreviateExpandedForm,
        UseInlineDefinition,
        RemoveFromLoa,
        AddToLoa,
        ReplaceInconsistentAbbreviatedForm,
        ReplaceInconsistentExpandedForm,
        FixTableAbbreviations,
        InconsistentDefinition,
        ConformQuotes,
        FixIncorrectSpacing,
        FixInconsistentHyphen,
        ConformBullets,
        FixTermInstanceCapitalization,
        FixCitationCapitalization,
        FixPhraseCapitalization,
        InsertComma,
        InsertTableOfAuthoritiesCode,
        UpdateReferenceBackLink,
        FixStructureCitationCapitalization,
        FixStructurePhraseCapitalization,
        /// <summary>
        /// NotFixable, Unknown and DoNotFix are aliases of None, value 0. They compare equal to
        /// None and to each other, and ToString cannot tell them apart. A switch with both case
        /// None and case DoNotFix would not compile, because the labels repeat one constant.
        /// </summary>
        NotFixable = None,
        Unknown = None,
        DoNotFix = None
    }

    public interface IGenericFixService: IFixService
    {
        FixResult Fix(ItemViewModel item, SourceViewModel sourceToFix, bool shouldSelectFix);
    }

    public interface IFixService
    {
        string GetUndoRecordName(FixType fixType);

        void EnsureRangesForParagraphsAffectedByFix(SourceViewModel sourceToFix, FixType fixType);
        void UpdateFixState(SourceViewModel sourceToFix, ItemViewModel item, Range fixRange);
        /// <summary>
        /// The overload with a FixType lets the state update depend on the kind of fix; the other
        /// leaves that to the implementation.
        /// </summary>
        void UpdateFixState(SourceViewModel sourceToFix, ItemViewModel item, Range fixRange, FixType fixType);

        void UpdateSourceFixState(SourceViewModel source, ItemViewModel item, Range fixRange);
        void UpdateItemFixState(ItemViewModel item);
        List<Range> MatchingRanges(Range range);
        void AdjustRangesForInsertion(Range insertionRange);
    }
}
